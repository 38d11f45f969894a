// Stand-in for the Android platform: Java.Lang.Object, Class, Void and Java.Lang.Reflect.Method as Xamarin.Android binds them.
using System;
using System.Linq;

namespace Java.Lang
{
    /// <summary>
    /// Base of every bound Java type. Disposing releases nothing: the object stays usable, as the app expects.
    /// </summary>
    public class Object : IDisposable
    {
        public Class Class
        {
            get { return new Class(GetType()); }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new JavaString(value);
        }

        /// <summary>Wraps a .NET value the way Java boxes it.</summary>
        public static Object FromValue(object value)
        {
            return value == null ? null : value as Object ?? new JavaValue(value);
        }
    }

    /// <summary>A java.lang.String handed back where the API returns Java.Lang.Object.</summary>
    internal class JavaString : Object
    {
        private readonly string value;

        public JavaString(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    /// <summary>Any other boxed value.</summary>
    internal class JavaValue : Object
    {
        public readonly object Value;

        public JavaValue(object value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value?.ToString();
        }
    }

    /// <summary>
    /// java.lang.Class over the .NET type of the object.
    /// </summary>
    public sealed class Class : Object
    {
        private readonly Type type;

        internal Class(Type type)
        {
            this.type = type;
        }

        public string Name
        {
            get { return type.FullName; }
        }

        /// <summary>Finds a public method by its Java name (getToken) or its .NET name (GetToken).</summary>
        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            int count = parameterTypes?.Length ?? 0;
            System.Reflection.MethodInfo method = type.GetMethods()
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == count);
            if (method == null)
            {
                throw new NoSuchMethodException(name);
            }
            return new Reflect.Method(method);
        }
    }

    /// <summary>java.lang.Void, used only as a generic argument.</summary>
    public sealed class Void : Object
    {
        private Void()
        {
        }
    }

    /// <summary>java.lang.NoSuchMethodException.</summary>
    public class NoSuchMethodException : System.Exception
    {
        public NoSuchMethodException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Lang.Reflect
{
    /// <summary>
    /// java.lang.reflect.Method over a .NET method.
    /// </summary>
    public sealed class Method : Java.Lang.Object
    {
        private readonly System.Reflection.MethodInfo method;

        internal Method(System.Reflection.MethodInfo method)
        {
            this.method = method;
        }

        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
        {
            object result = method.Invoke(method.IsStatic ? null : obj, args?.Cast<object>().ToArray());
            return Java.Lang.Object.FromValue(result);
        }
    }
}

namespace Java.IO
{
    /// <summary>java.io.Serializable (the namespace is imported by the app).</summary>
    public interface ISerializable
    {
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method exported to Java (the namespace is imported by the app).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
    }
}
