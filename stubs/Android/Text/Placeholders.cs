// Stand-in for the Android platform: namespaces the app imports without using anything from them
// (Android.Media, Android.Opengl); each holds one real type so that the namespace exists.
namespace Android.Media
{
    /// <summary>
    /// The audio service (not used by the app).
    /// </summary>
    public class AudioManager : Java.Lang.Object
    {
    }
}

namespace Android.Opengl
{
    /// <summary>
    /// OpenGL ES 2.0 (not used by the app).
    /// </summary>
    public class GLES20 : Java.Lang.Object
    {
    }
}
