// Stand-in for the Android platform: Android.Views.LayoutInflater, inflating the app's layouts
// from the app assembly's embedded resources (TemplateApp.Resources.layout.NAME.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Builds views from layout XML: element names are Android widget names or full class names
    /// (the app's own views and library views), each built with its (Context, IAttributeSet)
    /// constructor, which reads its attributes (id, text, hint, visibility, orientation, entries...).
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly string[] WidgetNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Each call to From builds a new inflater for the given context here, where Android hands
        /// back the inflater held by the context's layout inflater service.
        /// </summary>
        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        /// <summary>
        /// Inflates a layout. With a root and attachToRoot the view is added to root and root is
        /// returned; with a root alone the view gets the layout parameters root would give it.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XDocument document = AppResources.LoadLayout(resource);
            if (document == null)
            {
                // A resource id that names no layout of the app throws InflateException here,
                // whereas Android throws Resources.NotFoundException from the resource lookup.
                throw new InflateException("Resource ID #0x" + resource.ToString("x") + " is not a layout of the app");
            }
            XElement element = document.Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(element, root);
                return root;
            }
            View view = CreateView(element, root);
            if (root != null)
            {
                ViewGroup.LayoutParams parameters = root.GenerateLayoutParams(new XmlAttributeSet(element));
                if (attachToRoot)
                {
                    root.AddView(view, parameters);
                    return root;
                }
                view.LayoutParameters = parameters;
            }
            return view;
        }

        private View CreateView(XElement element, ViewGroup parent)
        {
            string name = element.Name.LocalName;
            if (name == "include")
            {
                return Include(element, parent);
            }
            var attrs = new XmlAttributeSet(element);
            Type type = FindViewType(name);
            if (type == null)
            {
                throw new InflateException("Binary XML file: Error inflating class " + name);
            }
            View view;
            try
            {
                view = (View)Activator.CreateInstance(type, Context, (IAttributeSet)attrs);
            }
            catch (MissingMethodException)
            {
                throw new InflateException("Binary XML file: Error inflating class " + name + " (no (Context, IAttributeSet) constructor)");
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Binary XML file: Error inflating class " + name, e.InnerException);
            }
            ApplyViewAttributes(view, attrs);
            if (view is ViewGroup group)
            {
                InflateChildren(element, group);
            }
            return view;
        }

        private View Include(XElement element, ViewGroup parent)
        {
            int layout = AppResources.ResolveReference((string)element.Attribute("layout"));
            View view = Inflate(layout, parent, false);
            // Only id and layout parameters are taken from the include element here; Android also
            // applies a visibility attribute given on the include tag to the included view.
            var attrs = new XmlAttributeSet(element);
            int id = AttributeValues.Reference(attrs, "id");
            if (id != 0)
            {
                view.Id = id;
            }
            if (AttributeValues.Get(attrs, "layout_width") != null && parent != null)
            {
                view.LayoutParameters = parent.GenerateLayoutParams(attrs);
            }
            return view;
        }

        private void InflateChildren(XElement element, ViewGroup parent)
        {
            foreach (XElement childElement in element.Elements())
            {
                // A requestFocus element is skipped here, so nothing gets focus from it; Android
                // makes the parent request focus once its children are inflated.
                if (childElement.Name.LocalName == "requestFocus")
                {
                    continue;
                }
                View child = CreateView(childElement, parent);
                ViewGroup.LayoutParams parameters = child.LayoutParameters ?? parent.GenerateLayoutParams(new XmlAttributeSet(childElement));
                child.LayoutParameters = null;
                parent.AddView(child, parameters);
            }
        }

        /// <summary>Attributes every view reads: id, visibility, enabled, clickable, padding, background, minimum size.</summary>
        private static void ApplyViewAttributes(View view, XmlAttributeSet attrs)
        {
            int id = AttributeValues.Reference(attrs, "id");
            if (id != 0)
            {
                view.Id = id;
            }
            switch (AttributeValues.Get(attrs, "visibility"))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
            }
            view.Enabled = AttributeValues.Bool(attrs, "enabled", view.Enabled);
            view.Clickable = AttributeValues.Bool(attrs, "clickable", view.Clickable);
            view.Focusable = AttributeValues.Bool(attrs, "focusable", view.Focusable);
            int padding = AttributeValues.Dimension(attrs, "padding", -1);
            int horizontal = AttributeValues.Dimension(attrs, "paddingHorizontal", padding);
            int vertical = AttributeValues.Dimension(attrs, "paddingVertical", padding);
            int left = AttributeValues.Dimension(attrs, "paddingLeft", AttributeValues.Dimension(attrs, "paddingStart", horizontal));
            int top = AttributeValues.Dimension(attrs, "paddingTop", vertical);
            int right = AttributeValues.Dimension(attrs, "paddingRight", AttributeValues.Dimension(attrs, "paddingEnd", horizontal));
            int bottom = AttributeValues.Dimension(attrs, "paddingBottom", vertical);
            if (left >= 0 || top >= 0 || right >= 0 || bottom >= 0)
            {
                view.SetPadding(Math.Max(0, left), Math.Max(0, top), Math.Max(0, right), Math.Max(0, bottom));
            }
            int minHeight = AttributeValues.Dimension(attrs, "minHeight", -1);
            if (minHeight >= 0)
            {
                view.SetMinimumHeight(minHeight);
            }
            int minWidth = AttributeValues.Dimension(attrs, "minWidth", -1);
            if (minWidth >= 0)
            {
                view.SetMinimumWidth(minWidth);
            }
            string background = AttributeValues.Get(attrs, "background");
            if (background != null)
            {
                int? color = AttributeValues.ParseColor(background);
                if (color.HasValue)
                {
                    view.SetBackgroundColor(new Android.Graphics.Color(color.Value));
                }
                else
                {
                    int resource = AppResources.ResolveReference(background);
                    if (resource != 0)
                    {
                        // A drawable that cannot be found is ignored here and the view keeps no
                        // background, where Android fails the inflation with a not-found error.
                        try
                        {
                            view.SetBackgroundResource(resource);
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                        }
                    }
                }
            }
            string tag = AttributeValues.Get(attrs, "tag");
            if (tag != null)
            {
                view.Tag = AppResources.ResolveText(tag);
            }
            view.ContentDescription = AttributeValues.Text(attrs, "contentDescription");
        }

        /// <summary>The view class of an element name: a widget name, or a full class name in any loaded assembly.</summary>
        internal static Type FindViewType(string name)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out Type cached))
                {
                    return cached;
                }
            }
            Type type = null;
            Assembly platform = typeof(View).Assembly;
            if (!name.Contains('.'))
            {
                foreach (string prefix in WidgetNamespaces)
                {
                    type = platform.GetType(prefix + name);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                IEnumerable<Assembly> assemblies = new[] { AppResources.AppAssembly, platform }
                    .Concat(AppDomain.CurrentDomain.GetAssemblies())
                    .Where(a => a != null && !a.IsDynamic)
                    .Distinct();
                foreach (Assembly assembly in assemblies)
                {
                    // Class names match without regard to case and are sought in every loaded
                    // assembly here, unlike Java's class loader, which matches a name exactly.
                    type = assembly.GetType(name, false, true);
                    if (type == null)
                    {
                        // Java-style lower-case package names: match the full name without regard to case.
                        try
                        {
                            type = assembly.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
                        }
                        catch (ReflectionTypeLoadException)
                        {
                        }
                    }
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type != null && !typeof(View).IsAssignableFrom(type))
            {
                type = null;
            }
            lock (typeCache)
            {
                typeCache[name] = type;
            }
            return type;
        }
    }

    /// <summary>
    /// A layout could not be inflated.
    /// </summary>
    public class InflateException : Exception
    {
        public InflateException(string message)
            : base(message)
        {
        }

        public InflateException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
