// Stand-in for the Android platform: the resource table, read from the app assembly's embedded resources
// (layouts, values, drawables, the manifest) and its Resource class of ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    /// <summary>
    /// Finds the app's resources: ids by name and names by id through the app's Resource class,
    /// files through the embedded resources named like TemplateApp.Resources.layout.NAME.xml.
    /// </summary>
    public static class AppResources
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private static readonly object gate = new object();
        private static Assembly appAssembly;
        private static Dictionary<string, string> files;
        private static Dictionary<int, (string Kind, string Name)> names;
        private static Dictionary<string, int> ids;
        private static Dictionary<string, string> strings;
        private static Dictionary<string, string[]> arrays;
        private static Dictionary<string, string> otherValues;
        private static XElement manifest;
        private static int nextGeneratedId = 0x7f7f0000;

        public static Resources Resources { get; } = new Resources();

        /// <summary>Notes the app's assembly (called by Resource's static constructor and DeviceHost.Start).</summary>
        public static void NoteAppAssembly(Assembly assembly)
        {
            if (assembly == null || assembly == typeof(AppResources).Assembly)
            {
                return;
            }
            lock (gate)
            {
                if (appAssembly != assembly)
                {
                    appAssembly = assembly;
                    files = null;
                    names = null;
                    ids = null;
                    strings = null;
                    arrays = null;
                    otherValues = null;
                    manifest = null;
                }
            }
        }

        /// <summary>The app's assembly: the one noted, else the loaded one that carries an AndroidManifest.xml.</summary>
        public static Assembly AppAssembly
        {
            get
            {
                if (appAssembly == null)
                {
                    Assembly found = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => !a.IsDynamic)
                        .FirstOrDefault(a => a.GetManifestResourceNames().Any(n => n.EndsWith(".AndroidManifest.xml", StringComparison.Ordinal)));
                    NoteAppAssembly(found);
                }
                return appAssembly;
            }
        }

        /// <summary>The app's Resource class (with nested Id, Layout, Drawable...).</summary>
        public static Type ResourceClass
        {
            get
            {
                return AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && t.GetNestedType("Id") != null)
                    ?? AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested);
            }
        }

        private static void LoadIds()
        {
            lock (gate)
            {
                if (names != null)
                {
                    return;
                }
                var byId = new Dictionary<int, (string, string)>();
                var byName = new Dictionary<string, int>(StringComparer.Ordinal);
                Type resource = ResourceClass;
                if (resource != null)
                {
                    foreach (Type nested in resource.GetNestedTypes())
                    {
                        string kind = nested.Name.ToLowerInvariant();
                        foreach (FieldInfo field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType != typeof(int))
                            {
                                continue;
                            }
                            int value = (int)field.GetValue(null);
                            byName[kind + "/" + field.Name] = value;
                            if (!byId.ContainsKey(value))
                            {
                                byId[value] = (kind, field.Name);
                            }
                        }
                    }
                }
                byId[Android.Resource.Id.Home] = ("id", "home");
                byName["android:id/home"] = Android.Resource.Id.Home;
                ids = byName;
                names = byId;
            }
        }

        /// <summary>The id of a resource ("id", "layout", "drawable"...), or 0.</summary>
        public static int IdOf(string kind, string name)
        {
            LoadIds();
            lock (gate)
            {
                return ids.TryGetValue(kind.ToLowerInvariant() + "/" + name, out int id) ? id : 0;
            }
        }

        /// <summary>The id of an id name, made up (and kept) when the app's Resource.Id lacks it.</summary>
        public static int IdOrNew(string name)
        {
            int id = IdOf("id", name);
            if (id != 0)
            {
                return id;
            }
            lock (gate)
            {
                // An id name that the app's Resource.Id lacks is numbered here, upward from
                // nextGeneratedId, when it is first asked for. On Android, aapt fixes every @+id
                // at build time.
                id = nextGeneratedId++;
                ids["id/" + name] = id;
                names[id] = ("id", name);
                return id;
            }
        }

        /// <summary>The entry name of a resource id, or null.</summary>
        public static string NameOf(int id)
        {
            LoadIds();
            lock (gate)
            {
                return names.TryGetValue(id, out var entry) ? entry.Name : null;
            }
        }

        /// <summary>The kind ("id", "layout", "drawable"...) of a resource id, or null.</summary>
        public static string KindOf(int id)
        {
            LoadIds();
            lock (gate)
            {
                return names.TryGetValue(id, out var entry) ? entry.Kind : null;
            }
        }

        private static Dictionary<string, string> Files
        {
            get
            {
                lock (gate)
                {
                    if (files == null)
                    {
                        files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (string resourceName in AppAssembly?.GetManifestResourceNames() ?? new string[0])
                        {
                            int at = resourceName.IndexOf(".Resources.", StringComparison.Ordinal);
                            if (at < 0)
                            {
                                continue;
                            }
                            string rest = resourceName.Substring(at + ".Resources.".Length);
                            int dot = rest.IndexOf('.');
                            int lastDot = rest.LastIndexOf('.');
                            if (dot < 0 || lastDot <= dot)
                            {
                                continue;
                            }
                            string kind = rest.Substring(0, dot).Split('_')[0];
                            string name = rest.Substring(dot + 1, lastDot - dot - 1);
                            string key = kind + "/" + name;
                            // When several folders, such as values and a qualified variant, give
                            // the same key, the first resource name listed wins. Android instead
                            // picks the variant that best matches the device configuration.
                            if (!files.ContainsKey(key))
                            {
                                files[key] = resourceName;
                            }
                        }
                    }
                    return files;
                }
            }
        }

        /// <summary>Opens the file of a resource ("layout", "activity_main"), or null when there is none.</summary>
        public static Stream Open(string kind, string name)
        {
            if (name == null || !Files.TryGetValue(kind + "/" + name, out string resourceName))
            {
                return null;
            }
            return AppAssembly.GetManifestResourceStream(resourceName);
        }

        /// <summary>Opens the file of a resource id (a layout, drawable...), or null.</summary>
        public static Stream Open(int id)
        {
            string kind = KindOf(id);
            return kind == null ? null : Open(kind, NameOf(id));
        }

        /// <summary>The XML of a layout by id, or null.</summary>
        public static XDocument LoadLayout(int layoutId)
        {
            using (Stream stream = Open("layout", NameOf(layoutId)))
            {
                return stream == null ? null : XDocument.Load(stream);
            }
        }

        private static void LoadValues()
        {
            lock (gate)
            {
                if (strings != null)
                {
                    return;
                }
                var s = new Dictionary<string, string>(StringComparer.Ordinal);
                var a = new Dictionary<string, string[]>(StringComparer.Ordinal);
                var o = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (var pair in Files.Where(p => p.Key.StartsWith("values/", StringComparison.OrdinalIgnoreCase)))
                {
                    XDocument doc;
                    using (Stream stream = AppAssembly.GetManifestResourceStream(pair.Value))
                    {
                        try
                        {
                            doc = XDocument.Load(stream);
                        }
                        catch (System.Xml.XmlException)
                        {
                            continue;
                        }
                    }
                    foreach (XElement element in doc.Root.Elements())
                    {
                        string name = (string)element.Attribute("name");
                        if (name == null)
                        {
                            continue;
                        }
                        if (element.Name.LocalName == "string")
                        {
                            s[name] = Unescape(element.Value);
                        }
                        else if (element.Name.LocalName == "string-array" || element.Name.LocalName == "array")
                        {
                            a[name] = element.Elements("item").Select(i => Unescape(i.Value)).ToArray();
                        }
                        else if (element.Name.LocalName == "item" && (string)element.Attribute("type") != null)
                        {
                            o[(string)element.Attribute("type") + "/" + name] = element.Value.Trim();
                        }
                        else
                        {
                            o[element.Name.LocalName + "/" + name] = element.Value.Trim();
                        }
                    }
                }
                arrays = a;
                otherValues = o;
                strings = s;
            }
        }

        private static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            return text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
        }

        /// <summary>A string resource by id.</summary>
        public static string GetString(int id)
        {
            return GetString(NameOf(id));
        }

        /// <summary>A string resource by name, or null.</summary>
        public static string GetString(string name)
        {
            LoadValues();
            return name != null && strings.TryGetValue(name, out string value) ? value : null;
        }

        /// <summary>A string-array resource by name (its items' @string references resolved), or null.</summary>
        public static string[] GetStringArray(string name)
        {
            LoadValues();
            return name != null && arrays.TryGetValue(name, out string[] value) ? value.Select(ResolveText).ToArray() : null;
        }

        /// <summary>The text of another value resource ("color", "dimen", "bool", "integer"), or null.</summary>
        public static string GetValue(string kind, string name)
        {
            LoadValues();
            return name != null && otherValues.TryGetValue(kind + "/" + name, out string value) ? value : null;
        }

        /// <summary>Turns "@string/x" into its text; other text stays.</summary>
        public static string ResolveText(string text)
        {
            if (text != null && text.StartsWith("@string/", StringComparison.Ordinal))
            {
                return GetString(text.Substring("@string/".Length)) ?? text;
            }
            if (text != null && text.StartsWith("@android:string/", StringComparison.Ordinal))
            {
                // A framework string reference gives only its entry name here, such as "ok" for
                // "@android:string/ok", where Android gives the framework string's text.
                return text.Substring("@android:string/".Length);
            }
            return text;
        }

        /// <summary>The id of a reference such as "@+id/x", "@drawable/y" or "@android:id/home", or 0.</summary>
        public static int ResolveReference(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@')
            {
                return 0;
            }
            string body = reference.TrimStart('@', '+');
            if (body.StartsWith("android:", StringComparison.Ordinal))
            {
                // Only android:id/home resolves. Any other framework reference gives 0 here,
                // whereas Android resolves every android: resource.
                return body == "android:id/home" ? Android.Resource.Id.Home : 0;
            }
            int slash = body.IndexOf('/');
            if (slash < 0)
            {
                return 0;
            }
            string kind = body.Substring(0, slash);
            string name = body.Substring(slash + 1);
            return kind == "id" ? IdOrNew(name) : IdOf(kind, name);
        }

        /// <summary>The app's manifest, or null.</summary>
        public static XElement Manifest
        {
            get
            {
                lock (gate)
                {
                    if (manifest == null && AppAssembly != null)
                    {
                        string resourceName = AppAssembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".AndroidManifest.xml", StringComparison.Ordinal));
                        if (resourceName != null)
                        {
                            using (Stream stream = AppAssembly.GetManifestResourceStream(resourceName))
                            {
                                manifest = XDocument.Load(stream).Root;
                            }
                        }
                    }
                    return manifest;
                }
            }
        }

        /// <summary>The package name from the manifest.</summary>
        public static string PackageName
        {
            get { return (string)Manifest?.Attribute("package") ?? AppAssembly?.GetName().Name ?? "app"; }
        }

        /// <summary>android:versionName from the manifest.</summary>
        public static string VersionName
        {
            // A manifest without android:versionName gives "1.0" here, where Android's PackageInfo
            // has a null versionName.
            get { return (string)Manifest?.Attribute(AndroidNs + "versionName") ?? "1.0"; }
        }

        /// <summary>android:versionCode from the manifest.</summary>
        public static int VersionCode
        {
            get { return int.TryParse((string)Manifest?.Attribute(AndroidNs + "versionCode"), out int code) ? code : 1; }
        }
    }
}
