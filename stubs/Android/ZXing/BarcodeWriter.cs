// Stand-in for ZXing.Net's Android build: BarcodeWriter (a BarcodeWriter<Android.Graphics.Bitmap>)
// and its BitmapRenderer, over the real ZXing.Net encoder.
using System;
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>
    /// Encodes contents with the real ZXing.Net writer and renders them into an Android bitmap.
    /// </summary>
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
        public BarcodeWriter()
        {
            Renderer = new BitmapRenderer();
        }
    }
}

namespace ZXing.Rendering
{
    /// <summary>
    /// Paints a BitMatrix into a bitmap: modules in Foreground, the rest in Background. For
    /// one-dimensional formats (unless PureBarcode) the bottom 16 pixel rows are kept for the
    /// human-readable text, which the bitmap's Source records.
    /// </summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Color Foreground { get; set; } = Color.Black;

        public Color Background { get; set; } = Color.White;

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            bool outputContent = (options == null || !options.PureBarcode) && !string.IsNullOrEmpty(content) && IsOneDimensional(format);
            int emptyArea = outputContent ? 16 : 0;
            int pixelSize = 1;
            if (options != null)
            {
                width = Math.Max(width, options.Width);
                height = Math.Max(height, options.Height);
                pixelSize = Math.Max(1, Math.Min(width / matrix.Width, height / matrix.Height));
            }
            int foreground = Foreground.ToArgb();
            int background = Background.ToArgb();
            int[] pixels = new int[width * height];
            Array.Fill(pixels, background);
            int barRows = Math.Max(0, matrix.Height - emptyArea);
            for (int y = 0; y < barRows; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    if (!matrix[x, y])
                    {
                        continue;
                    }
                    for (int dy = 0; dy < pixelSize; dy++)
                    {
                        int row = (y * pixelSize + dy) * width;
                        for (int dx = 0; dx < pixelSize; dx++)
                        {
                            pixels[row + x * pixelSize + dx] = foreground;
                        }
                    }
                }
            }
            Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);
            // Only records the format and content here, unlike ZXing.Net's Android renderer, which
            // draws the content as text under one-dimensional codes.
            bitmap.Source = $"barcode {format}: {content}";
            return bitmap;
        }

        private static bool IsOneDimensional(BarcodeFormat format)
        {
            switch (format)
            {
                case BarcodeFormat.CODE_39:
                case BarcodeFormat.CODE_93:
                case BarcodeFormat.CODE_128:
                case BarcodeFormat.EAN_8:
                case BarcodeFormat.EAN_13:
                case BarcodeFormat.CODABAR:
                case BarcodeFormat.ITF:
                case BarcodeFormat.UPC_A:
                case BarcodeFormat.UPC_E:
                case BarcodeFormat.MSI:
                case BarcodeFormat.PLESSEY:
                    return true;
                default:
                    return false;
            }
        }
    }
}
