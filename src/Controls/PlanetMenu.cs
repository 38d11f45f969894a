/*
 * Draws a center planet button ringed by moon buttons and turns touches on them into clicks.
 * Derived menus set centerButton, and may replace moonButtons, in their own Initialize after this
 * constructor returns; both are read on every draw and touch. Layout is computed on the first draw
 * from the canvas size and gravity. A press highlights the button under the finger, and a release
 * over the still-highlighted center button runs CenterButtonOnClick.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TemplateApp.Controls
{
    /// <summary>
    /// Draws one center planet button with moon buttons around it, and routes touches to them.
    /// Subclasses must set centerButton; moonButtons starts empty until the menu's moons are set.
    /// </summary>
    public class PlanetMenu : View
    {
        protected PlanetButton centerButton;

        /// <summary>
        /// Starts empty rather than null, so the drawing and touch loops simply run zero times for
        /// a menu without moons.
        /// </summary>
        public MoonButton[] moonButtons = new MoonButton[0];

        public enum PlanetMenuGravity
        {
            LEFT,
            RIGHT,
            CENTER
        }
        /// <summary>
        /// Read only on the first draw; LEFT puts the center at 35% of the width, RIGHT at 65% with
        /// the moons mirrored, CENTER at 50%.
        /// </summary>
        public PlanetMenuGravity gravity = PlanetMenuGravity.LEFT;

        private float radius;

        /// <summary>
        /// Set on the first OnDraw; positions are not recomputed afterwards, so later size, gravity
        /// or moon changes keep the old layout.
        /// </summary>
        private bool hasDrawn = false;

        protected override void Dispose(bool disposing)
        {
            centerButton.Dispose();
            if (moonButtons != null)
            {
                foreach (var button in moonButtons)
                {
                    button.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        public PlanetMenu(Context context) :
            base(context)
        {
            Initialize(context);
        }

        public PlanetMenu(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Initialize(context);
        }

        public PlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        protected virtual void Initialize(Context context)
        {
            //Initialize moon buttons
            if (MoonButton.bitmap == null)
            {
                // The moon panel bitmaps are held statically on MoonButton, so they are decoded
                // once and shared by every menu; later menus skip this while bitmap is set.
                using (var options = new BitmapFactory.Options())
                {
                    MoonButton.LoadBitmaps(BitmapFactory.DecodeResource(Resources, Resource.Drawable.LeftPanel, options),
                        BitmapFactory.DecodeResource(Resources, Resource.Drawable.RightPanel, options));
                }
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down)
            {
                var pointerCoords = new MotionEvent.PointerCoords();
                e.GetPointerCoords(0, pointerCoords);

                if (!centerButton.hidden && centerButton.ContainsPoint(pointerCoords))
                {
                    centerButton.highlighted = true;
                    Invalidate();
                }
                foreach (var button in moonButtons)
                {
                    if (!button.hidden && button.ContainsPoint(pointerCoords))
                    {
                        button.highlighted = true;
                        Invalidate();
                    }
                }
            }
            else if (e.ActionMasked == MotionEventActions.Up)
            {
                var pointerCoords = new MotionEvent.PointerCoords();
                e.GetPointerCoords(0, pointerCoords);

                // A center click needs both the press and the release inside the button; moons
                // fire on a release over them whether or not they were pressed.
                if (centerButton.ContainsPoint(pointerCoords) && centerButton.highlighted)
                {
                    CenterButtonOnClick();
                    Invalidate();
                }
                centerButton.highlighted = false;

                foreach (var button in moonButtons)
                {
                    if (!button.hidden && button.ContainsPoint(pointerCoords))
                    {
                        button.OnClick(this.Context);
                    }
                    button.highlighted = false;
                }
                Invalidate();
            }
            // Returning true claims the gesture, so the Up event is delivered here after the Down.
            return true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            // A 1000-pixel-wide canvas gives radius 225, used for the center button, as the moons'
            // orbit distance, and times 0.3 for each moon's size, 67.5.
            radius = canvas.Width * 0.225f;

            if (!hasDrawn)
            {
                hasDrawn = true;
                //Calculate positions of planets
                float[] centralPos = { canvas.Width * .35f, canvas.Height / 2 };
                if (gravity == PlanetMenuGravity.RIGHT)
                {
                    centralPos[0] = canvas.Width - centralPos[0];
                }
                else if (gravity == PlanetMenuGravity.CENTER)
                {
                    centralPos[0] = canvas.Width / 2;
                }

                centerButton.setTransform(centralPos, radius);

                var orbitingRadius = radius;
                var moonAngles = GenerateMoonAngles();
                for (var i = 0; i < moonButtons.Count(); i++)
                {
                    // Sine gives the horizontal and cosine the vertical offset, and canvas y grows
                    // downward, so angle 0 is straight below the center; with radius 225 and
                    // 0.82π, x is about +121 and y about -190, up and to the right.
                    var x = (float)(orbitingRadius * System.Math.Sin(moonAngles[i]));
                    var y = (float)(orbitingRadius * System.Math.Cos(moonAngles[i]));
                    if (gravity == PlanetMenuGravity.RIGHT)
                    {
                        x = -x;
                    }
                    moonButtons[i].setTransform(x + centralPos[0], y + centralPos[1], radius * 0.3f);
                    if (x < 0)
                    {
                        moonButtons[i].SetTextAlign(Paint.Align.Right);
                    }
                    else
                    {
                        moonButtons[i].SetTextAlign(Paint.Align.Left);
                    }
                }
            }
            base.OnDraw(canvas);

            centerButton.Draw(canvas);


            foreach (var button in moonButtons)
            {
                button.Draw(canvas);
            }
        }

        /// <summary>
        /// Each index adds a step of 0.32π on alternating sides of 0.82π: indices 0 to 3 give
        /// 0.82π, 0.5π, 1.14π and 0.18π, one entry per moon, indexed alongside moonButtons in
        /// OnDraw.
        /// </summary>
        protected virtual List<double> GenerateMoonAngles()
        {
            var angles = new List<double>();
            for (var i = 0; i < moonButtons.Count(); i++)
            {
                var defaultOffset = .82f * Math.PI;
                var angle = .32f * Math.PI * Math.Ceiling(i / 2.0);
                if (i % 2 != 0)
                {
                    angle = angle * -1;
                }
                angles.Add(angle + defaultOffset);
            }

            return angles;
        }

        /// <summary>
        /// Unless LoadedData.MoonsStatic is set, each center click flips every moon's hidden flag,
        /// so the moons show and hide in turn; hidden moons are skipped by touch handling.
        /// </summary>
        protected virtual void CenterButtonOnClick()
        {
            if (!Utilities.LoadedData.MoonsStatic)
            {
                foreach (var button in moonButtons)
                {
                    button.hidden = !button.hidden;
                }
            }
            centerButton.OnClick(Context);
        }

        /// <summary>
        /// Invalidates only when at least one highlight was actually cleared.
        /// </summary>
        public void UnhighlightAll()
        {
            bool wasHighlighted = false;
            if (centerButton.highlighted)
            {
                centerButton.highlighted = false;
                wasHighlighted = true;
            }

            foreach (MoonButton button in moonButtons)
            {
                if (button.highlighted)
                {
                    button.highlighted = false;
                    wasHighlighted = true;
                }
            }

            if (wasHighlighted)
            {
                Invalidate();
            }
        }
    }
}
