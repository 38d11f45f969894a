using System;
using System.IO;
using Android.App;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// Shared by every test of the app: keeps the app's files in a fresh temporary folder (HOME,
    /// which is the app's personal folder), starts the server replacement in this process on
    /// 127.0.0.1 and points the app's settings at it. It must run before any app code, because
    /// the repositories open their file and SharedClient reads its URLs once per process.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public string DataFolder { get; }
        public string BaseUrl { get; }

        public AppFixture()
        {
            DataFolder = TemplateApp.Device.Program.Prepare(null);
            BaseUrl = Environment.GetEnvironmentVariable("TEMPLATEAPP_API_URL");
        }

        /// <summary>
        /// Starts the app from its launcher the first time, as the device does; later, backs out
        /// of dialogs and screens to its home screen, or starts it again if it was closed.
        /// </summary>
        public void Home()
        {
            for (int i = 0; i < 20 && DeviceHost.FrontActivity != null && !(DeviceHost.FrontActivity is MainActivity && DeviceHost.OpenDialog == null); i++)
            {
                DeviceHost.Back();
            }
            if (DeviceHost.FrontActivity == null)
            {
                DeviceHost.Start(typeof(TemplateApp.Resource).Assembly);
            }
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The app keeps its state in statics, so every test class that runs app code joins this one
    /// collection: they share the fixture and run one after another.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
