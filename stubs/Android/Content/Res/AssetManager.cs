// Stand-in for the Android platform: Android.Content.Res.AssetManager (the app's Assets folder, when embedded).
using System;
using System.IO;
using System.Linq;

namespace Android.Content.Res
{
    /// <summary>
    /// Opens the app's assets (embedded resources under Assets/), if any.
    /// </summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public Stream Open(string fileName)
        {
            string suffix = ".Assets." + fileName.Replace('/', '.').Replace('\\', '.');
            string name = AppResources.AppAssembly?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                throw new FileNotFoundException(fileName);
            }
            return AppResources.AppAssembly.GetManifestResourceStream(name);
        }

        public string[] List(string path)
        {
            return AppResources.AppAssembly?.GetManifestResourceNames()
                .Where(n => n.Contains(".Assets."))
                .Select(n => n.Substring(n.IndexOf(".Assets.", StringComparison.Ordinal) + ".Assets.".Length))
                .ToArray() ?? new string[0];
        }
    }
}
