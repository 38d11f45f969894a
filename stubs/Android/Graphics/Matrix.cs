// Stand-in for the Android platform: Android.Graphics.Matrix (2D affine part only).
using System;

namespace Android.Graphics
{
    /// <summary>
    /// Affine transform x' = ScaleX·x + SkewX·y + TransX, y' = SkewY·x + ScaleY·y + TransY.
    /// Post* operations apply after the current transform, as on Android.
    /// </summary>
    public class Matrix : Java.Lang.Object
    {
        private float sx = 1, kx, tx, ky, sy = 1, ty;

        public Matrix()
        {
        }

        public Matrix(Matrix src)
        {
            Set(src);
        }

        public void Reset()
        {
            sx = sy = 1;
            kx = ky = tx = ty = 0;
        }

        public void Set(Matrix src)
        {
            if (src == null)
            {
                Reset();
                return;
            }
            sx = src.sx; kx = src.kx; tx = src.tx;
            ky = src.ky; sy = src.sy; ty = src.ty;
        }

        public bool IsIdentity
        {
            get { return sx == 1 && sy == 1 && kx == 0 && ky == 0 && tx == 0 && ty == 0; }
        }

        public void SetScale(float scaleX, float scaleY)
        {
            Reset();
            sx = scaleX;
            sy = scaleY;
        }

        public void SetTranslate(float dx, float dy)
        {
            Reset();
            tx = dx;
            ty = dy;
        }

        public bool PostScale(float scaleX, float scaleY)
        {
            sx *= scaleX; kx *= scaleX; tx *= scaleX;
            ky *= scaleY; sy *= scaleY; ty *= scaleY;
            return true;
        }

        public bool PostTranslate(float dx, float dy)
        {
            tx += dx;
            ty += dy;
            return true;
        }

        public bool PostRotate(float degrees)
        {
            double rad = degrees * Math.PI / 180.0;
            float cos = (float)Math.Cos(rad);
            float sin = (float)Math.Sin(rad);
            float nsx = cos * sx - sin * ky, nkx = cos * kx - sin * sy, ntx = cos * tx - sin * ty;
            float nky = sin * sx + cos * ky, nsy = sin * kx + cos * sy, nty = sin * tx + cos * ty;
            sx = nsx; kx = nkx; tx = ntx;
            ky = nky; sy = nsy; ty = nty;
            return true;
        }

        /// <summary>
        /// Maps x,y pairs in place.
        /// </summary>
        public void MapPoints(float[] pts)
        {
            for (int i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = sx * x + kx * y + tx;
                pts[i + 1] = ky * x + sy * y + ty;
            }
        }

        /// <summary>
        /// Replaces rect by the bounds of its mapped corners; true when the result is still the
        /// exact image of the rectangle (no rotation or skew).
        /// </summary>
        public bool MapRect(RectF rect)
        {
            float[] pts = { rect.Left, rect.Top, rect.Right, rect.Top, rect.Right, rect.Bottom, rect.Left, rect.Bottom };
            MapPoints(pts);
            rect.Set(Math.Min(Math.Min(pts[0], pts[2]), Math.Min(pts[4], pts[6])),
                Math.Min(Math.Min(pts[1], pts[3]), Math.Min(pts[5], pts[7])),
                Math.Max(Math.Max(pts[0], pts[2]), Math.Max(pts[4], pts[6])),
                Math.Max(Math.Max(pts[1], pts[3]), Math.Max(pts[5], pts[7])));
            return kx == 0 && ky == 0;
        }

        public override string ToString()
        {
            return $"Matrix{{[{sx}, {kx}, {tx}][{ky}, {sy}, {ty}][0.0, 0.0, 1.0]}}";
        }
    }
}
