// Stand-in for the Android platform: Android.Runtime attributes and ResourceIdManager.
using System;
using System.Reflection;

namespace Android.Runtime
{
    /// <summary>
    /// Keeps members from the linker; nothing to do without one.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }

        public bool Conditional { get; set; }
    }

    /// <summary>
    /// Marks a parameter whose int values were turned into an enum by the binding.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>
    /// Called from the static constructor of the app's Resource class; here it notes the app's assembly.
    /// </summary>
    public static class ResourceIdManager
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void UpdateIdValues()
        {
            Android.Content.Res.AppResources.NoteAppAssembly(Assembly.GetCallingAssembly());
        }
    }

    /// <summary>
    /// The ownership of a handle passed to a binding constructor (kept for views' (IntPtr, JniHandleOwnership) constructors).
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        DoNotRegister = 16,
        TransferGlobalRef = 2
    }
}
