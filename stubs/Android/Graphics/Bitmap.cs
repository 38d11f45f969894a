// Stand-in for the Android platform: Android.Graphics.Bitmap.
using System;

namespace Android.Graphics
{
    /// <summary>
    /// A bitmap of a given size. Pixels (ARGB ints) exist once something writes or reads them;
    /// decoded images keep only their size. Source says where the bitmap came from.
    /// </summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        /// <summary>
        /// Java enum Bitmap.Config.
        /// </summary>
        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Alpha8 = new Config("ALPHA_8");
            public static readonly Config Rgb565 = new Config("RGB_565");
            public static readonly Config Argb4444 = new Config("ARGB_4444");
            public static readonly Config Argb8888 = new Config("ARGB_8888");

            private readonly string name;

            private Config(string name)
            {
                this.name = name;
            }

            public string Name()
            {
                return name;
            }

            public override string ToString()
            {
                return name;
            }
        }

        private int[] pixels;

        private readonly Config config;

        internal Bitmap(int width, int height, Config bitmapConfig, string source)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            Width = width;
            Height = height;
            config = bitmapConfig ?? Config.Argb8888;
            Source = source;
        }

        public int Width { get; }

        public int Height { get; }

        public Config GetConfig()
        {
            return config;
        }

        public int ByteCount
        {
            // Always counts 4 bytes per pixel whatever the config, unlike Android, where RGB_565
            // and ARGB_4444 take 2 and ALPHA_8 takes 1.
            get { return Width * Height * 4; }
        }

        public bool IsRecycled { get; private set; }

        /// <summary>
        /// Stand-in only: "drawable/NAME", "mipmap/NAME", the URL or "bytes" it was decoded from,
        /// "barcode FORMAT: CONTENT", or "created".
        /// </summary>
        public string Source { get; internal set; }

        /// <summary>
        /// Stand-in only: true when pixels were written (Create/SetPixel(s)/barcode); decoded
        /// images keep their size only and read as transparent.
        /// </summary>
        public bool HasPixels
        {
            get { return pixels != null; }
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config, "created");
        }

        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            Bitmap bitmap = new Bitmap(width, height, config, "created");
            bitmap.SetPixels(colors, 0, width, 0, 0, width, height);
            return bitmap;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            Bitmap bitmap = new Bitmap(dstWidth, dstHeight, src.config, src.Source);
            if (src.pixels != null)
            {
                int[] scaled = new int[dstWidth * dstHeight];
                for (int y = 0; y < dstHeight; y++)
                {
                    for (int x = 0; x < dstWidth; x++)
                    {
                        scaled[y * dstWidth + x] = src.pixels[(y * src.Height / dstHeight) * src.Width + x * src.Width / dstWidth];
                    }
                }
                bitmap.pixels = scaled;
            }
            return bitmap;
        }

        public int GetPixel(int x, int y)
        {
            CheckXY(x, y);
            return pixels == null ? 0 : pixels[y * Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckXY(x, y);
            // Writes into any bitmap here, decoded ones included, while Android throws
            // IllegalStateException on an immutable bitmap, which decoded bitmaps are unless asked
            // to be mutable.
            EnsurePixels()[y * Width + x] = color.ToArgb();
        }

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    pixels[offset + row * stride + col] = GetPixel(x + col, y + row);
                }
            }
        }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            int[] own = EnsurePixels();
            for (int row = 0; row < height; row++)
            {
                // Only the first pixel of each row is checked, so a width reaching past the right
                // edge carries on into the next row here, while Android rejects any rectangle that
                // reaches past the bitmap's edge with IllegalArgumentException.
                CheckXY(x, y + row);
                Array.Copy(pixels, offset + row * stride, own, (y + row) * Width + x, width);
            }
        }

        public void EraseColor(Color color)
        {
            Array.Fill(EnsurePixels(), color.ToArgb());
        }

        public void Recycle()
        {
            // Only sets the flag: reads and writes keep working here, while Android throws on a
            // recycled bitmap.
            IsRecycled = true;
        }

        public override string ToString()
        {
            return $"{Source} {Width}x{Height}";
        }

        private int[] EnsurePixels()
        {
            return pixels ??= new int[Width * Height];
        }

        private void CheckXY(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                throw new ArgumentException($"x ({x}) and y ({y}) must be inside the {Width}x{Height} bitmap");
            }
        }
    }
}
