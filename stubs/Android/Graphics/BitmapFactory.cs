// Stand-in for the Android platform: Android.Graphics.BitmapFactory. Reads image sizes from PNG,
// JPEG and GIF headers; the app's drawables come from its embedded resources (AppResources).
using System;
using System.IO;

namespace Android.Graphics
{
    /// <summary>
    /// Decodes images to bitmaps of their real size (no pixels). Undecodable data gives null.
    /// </summary>
    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>
        /// Decoding options: InJustDecodeBounds fills OutWidth/OutHeight and returns null;
        /// InSampleSize divides both sides.
        /// </summary>
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            /// <summary>
            /// Ignored here: resource images keep the size stored in the file, while Android scales
            /// them from the resource's density to the screen's.
            /// </summary>
            public bool InScaled { get; set; } = true;
            public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
        }

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            return DecodeResource(res, id, null);
        }

        /// <summary>
        /// The drawable or mipmap file of the app with this id; null when there is none or it is
        /// not an image (as Android, which swallows the error).
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
        {
            using (Stream stream = Android.Content.Res.AppResources.Open(id))
            {
                if (stream == null)
                {
                    return null;
                }
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    string source = Android.Content.Res.AppResources.KindOf(id) + "/" + Android.Content.Res.AppResources.NameOf(id);
                    return Decode(copy.GetBuffer(), 0, (int)copy.Length, opts, source);
                }
            }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            return DecodeByteArray(data, offset, length, null);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            return Decode(data, offset, length, opts, "bytes");
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return Decode(copy.ToArray(), 0, (int)copy.Length, null, "stream");
            }
        }

        internal static Bitmap Decode(byte[] data, int offset, int length, Options opts, string source)
        {
            // Only PNG, GIF and JPEG headers are recognised, so WebP or BMP data, which Android
            // decodes, gives null here.
            if (!ReadSize(data, offset, length, out int width, out int height, out string mime))
            {
                if (opts != null)
                {
                    opts.OutWidth = -1;
                    opts.OutHeight = -1;
                    opts.OutMimeType = null;
                }
                return null;
            }
            // Any InSampleSize above 1 divides exactly as given, so 3 turns a 300-pixel side into
            // 100, whereas Android rounds the sample down to a power of two, uses 2 and gives 150.
            int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
            width = Math.Max(1, width / sample);
            height = Math.Max(1, height / sample);
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                opts.OutMimeType = mime;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
            }
            return new Bitmap(width, height, opts?.InPreferredConfig, source);
        }

        /// <summary>
        /// Width and height from a PNG IHDR, a JPEG SOFn marker or a GIF screen descriptor.
        /// </summary>
        internal static bool ReadSize(byte[] data, int offset, int length, out int width, out int height, out string mime)
        {
            width = height = 0;
            mime = null;
            if (data == null || length < 10 || offset < 0 || offset + length > data.Length)
            {
                return false;
            }
            int end = offset + length;
            if (length >= 24 && data[offset] == 0x89 && data[offset + 1] == 'P' && data[offset + 2] == 'N' && data[offset + 3] == 'G')
            {
                width = BigEndian(data, offset + 16);
                height = BigEndian(data, offset + 20);
                mime = "image/png";
            }
            else if (data[offset] == 'G' && data[offset + 1] == 'I' && data[offset + 2] == 'F')
            {
                width = data[offset + 6] | (data[offset + 7] << 8);
                height = data[offset + 8] | (data[offset + 9] << 8);
                mime = "image/gif";
            }
            else if (data[offset] == 0xFF && data[offset + 1] == 0xD8)
            {
                int i = offset + 2;
                while (i + 9 < end && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int segment = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        mime = "image/jpeg";
                        break;
                    }
                    i += 2 + segment;
                }
            }
            return width > 0 && height > 0;
        }

        private static int BigEndian(byte[] data, int i)
        {
            return (data[i] << 24) | (data[i + 1] << 16) | (data[i + 2] << 8) | data[i + 3];
        }
    }
}
