/*
 * Keeps the position, radius and rotation of a round button drawn on a parent view and tests
 * whether a touch point falls inside it. Drawing, clicking and repositioning are empty virtual
 * methods for subclasses to fill in. The matrix it holds is disposed whenever it is replaced and
 * when the button is disposed.
 */
using System;
using Android.Views;
using Android.Graphics;
using Android.Content;


namespace TemplateApp
{
    public class CircleButton : IDisposable
    {
        public bool hidden = false;
        protected float[] position;
        protected float radius = 0f;
        protected float rotation = 0f;
        public View ParentView;
        private Android.Graphics.Matrix _transform;
        /// <summary>
        /// Setting a value disposes the matrix held before it, so the button owns whatever matrix
        /// it is given and callers must not keep using the old one.
        /// </summary>
        protected Android.Graphics.Matrix Transform { 
            get { return _transform; } 
            set 
            { 
                _transform?.Dispose(); 
                _transform = value; 
            } 
        } 
        public bool highlighted
        {
            get;
            set;
        }

        public CircleButton(float xPos, float yPos, View ParentView, float pRadius = 0f, float pRotation = 0f)
        {
            this.ParentView = ParentView;
            position = new float[] { xPos, yPos };
            radius = pRadius;
            rotation = pRotation;
        }
        public CircleButton(float[] pPosition, View ParentView, float pRadius = 0f, float pRotation = 0f)
        {
            this.ParentView = ParentView;
            // Only the first two elements are copied, so later changes to the caller's array do
            // not move the button.
            position = new float[] { pPosition[0], pPosition[1] };
            radius = pRadius;
            rotation = pRotation;
        }

        public virtual void Draw(Canvas canvas) { }

        public bool ContainsPoint(MotionEvent.PointerCoords point)
        {
            return ContainsPoint(point.X, point.Y);
        }
        public bool ContainsPoint(float[] point)
        {
            return ContainsPoint(point[0], point[1]);
        }
        /// <summary>
        /// A hit needs to be within 70% of the radius, compared as squared distances so no square
        /// root is needed: with radius 100 the limit is 70, so an offset of (50, 50) gives 5000
        /// against 4900 and misses.
        /// </summary>
        public virtual bool ContainsPoint(float pX, float pY)
        {   //based on https://stackoverflow.com/a/481150
            float dx = pX - position[0];
            float dy = pY - position[1];
            float reducedRadius = radius * 0.7f;
            return dx * dx + dy * dy <= reducedRadius * reducedRadius;
        }

        public virtual void setTransform(float xPos, float yPos, float pRadius)
        {
        }
        public void setTransform(float[] pPosition, float pRadius)
        {
            setTransform(pPosition[0], pPosition[1], pRadius);
        }

        public virtual void OnClick(Context context) { }

        public virtual void Dispose()
        {
            _transform?.Dispose();
        }
    }
}
