// Stand-in for the phone: a console program that starts the server replacement (unless
// TEMPLATEAPP_API_URL is set), keeps the app's files in a folder of its own, starts the app's
// launcher activity on the Android stand-in and reads the user's commands from standard input.
using System.Globalization;
using Android.App;

namespace TemplateApp.Device
{
    /// <summary>
    /// Reads commands one a line (screen, tap, touch, type, pick, button, marker, back, up,
    /// network, notifications, wait, quit), plays them through Android.App.DeviceHost and lets the UI thread
    /// settle after each. An unknown id or command prints "error: ..." and the device goes on.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataFolder = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataFolder = args[++i];
                }
            }
            Console.WriteLine("device: data in " + Prepare(dataFolder) + ", server " + Environment.GetEnvironmentVariable("TEMPLATEAPP_API_URL"));
            DeviceHost.Start(typeof(TemplateApp.Resource).Assembly);
            Console.Write(DeviceHost.DescribeScreen());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Run(line);
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                DeviceHost.Settle();
            }
            DeviceHost.Stop();
            return 0;
        }

        /// <summary>
        /// Keeps the app's files in the given folder (else a new temporary one) and, unless
        /// TEMPLATEAPP_API_URL is set, starts the server replacement and points the app at it.
        /// Returns the data folder. Call it before any of the app's code runs.
        /// </summary>
        public static string Prepare(string dataFolder)
        {
            dataFolder = Path.GetFullPath(dataFolder ?? Path.Combine(Path.GetTempPath(), "templateapp-device-" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            // The app keeps its SQLite file in Environment.SpecialFolder.Personal, which is
            // $HOME/Documents here and is used only when it exists.
            Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataFolder);
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TEMPLATEAPP_API_URL")))
            {
                string baseUrl = TemplateApp.Server.ServerHost.Start();
                Environment.SetEnvironmentVariable("TEMPLATEAPP_API_URL", baseUrl);
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TEMPLATEAPP_IDENTITY_URL")))
                {
                    Environment.SetEnvironmentVariable("TEMPLATEAPP_IDENTITY_URL", baseUrl);
                }
            }
            return dataFolder;
        }

        /// <summary>
        /// Plays one command.
        /// </summary>
        private static void Run(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "screen":
                    Console.Write(DeviceHost.DescribeScreen());
                    break;
                case "tap":
                    Need(parts, 1, "tap ID");
                    DeviceHost.Tap(parts[0]);
                    break;
                case "touch":
                    Need(parts, 3, "touch ID X Y");
                    DeviceHost.Touch(DeviceHost.RequireView(parts[0]), Number(parts[1]), Number(parts[2]));
                    break;
                case "type":
                    Need(parts, 1, "type ID TEXT");
                    string[] idAndText = rest.Split(' ', 2);
                    DeviceHost.TypeText(DeviceHost.RequireView(idAndText[0]), idAndText.Length > 1 ? idAndText[1] : "");
                    break;
                case "pick":
                    Need(parts, 2, "pick ID N");
                    DeviceHost.Pick(DeviceHost.RequireView(parts[0]), (int)Number(parts[1]));
                    break;
                case "button":
                    Need(parts, 1, "button positive|negative|neutral");
                    DeviceHost.ClickDialogButton(parts[0] switch
                    {
                        "positive" => DialogButtonType.Positive,
                        "negative" => DialogButtonType.Negative,
                        "neutral" => DialogButtonType.Neutral,
                        _ => throw new ArgumentException("button positive|negative|neutral")
                    });
                    break;
                case "marker":
                    Need(parts, 1, "marker N");
                    DeviceHost.ClickMapMarker((int)Number(parts[0]));
                    break;
                case "back":
                    DeviceHost.Back();
                    break;
                case "up":
                    DeviceHost.Up();
                    break;
                case "network":
                    Need(parts, 1, "network on|off");
                    DeviceHost.SetNetwork(parts[0] switch
                    {
                        "on" => true,
                        "off" => false,
                        _ => throw new ArgumentException("network on|off")
                    });
                    break;
                case "notifications":
                    Need(parts, 1, "notifications on|off");
                    DeviceHost.NotificationsEnabled = parts[0] switch
                    {
                        "on" => true,
                        "off" => false,
                        _ => throw new ArgumentException("notifications on|off")
                    };
                    break;
                case "wait":
                    Need(parts, 1, "wait MS");
                    DeviceHost.Wait((int)Number(parts[0]));
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
        }

        private static void Need(string[] parts, int count, string usage)
        {
            if (parts.Length < count)
            {
                throw new ArgumentException("usage: " + usage);
            }
        }

        private static float Number(string text)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                throw new ArgumentException("not a number: " + text);
            }
            return value;
        }
    }
}
