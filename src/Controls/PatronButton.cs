/*
 * Styles a button with the patron_button drawable tinted from loaded settings, and picks black or
 * white text by how bright the tint is. Both constructors run Initialize, which sets the
 * background before SetEnabled tints it, because the tint is applied to whatever Background holds.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using Java.Lang;
using TemplateApp.Utilities;
using Color = Android.Graphics.Color;

namespace TemplateApp.Controls
{
    public class PatronButton : Button
    {
        protected virtual Color EnabledColor => LoadedData.SubmitButtonColor;

        protected virtual Color DisabledColor => LoadedData.SubmitButtonDisabledColor;

        public PatronButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public PatronButton(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            Background = (ResourcesCompat.GetDrawable(Resources, Resource.Drawable.patron_button, null));

            SetEnabled(true);


            // The pattern test is false when LayoutParameters is null or not margin-based, and
            // then no margins are set; 20 is multiplied by ScaleAdjustmentRatio, so a ratio of 1.5
            // gives 30 on each side.
            if (LayoutParameters is ViewGroup.MarginLayoutParams marginParams)
            {
                marginParams.SetMargins(Convert.ToInt32(20 * LoadedData.ScaleAdjustmentRatio),
                    Convert.ToInt32(20 * LoadedData.ScaleAdjustmentRatio),
                    Convert.ToInt32(20 * LoadedData.ScaleAdjustmentRatio),
                    Convert.ToInt32(20 * LoadedData.ScaleAdjustmentRatio));
            }

            Invalidate();
        }

        /// <summary>
        /// Only the colors change with the state; Clickable is set true either way.
        /// </summary>
        public void SetEnabled(bool state)
        {
            var buttonColor = state ? EnabledColor : DisabledColor;
            Background.SetTint(buttonColor);
            SetAutomaticTextColor(buttonColor);
            Clickable = true;

            Invalidate();
        }

        /// <summary>
        /// Averages the red, green and blue channels scaled to 0..1 and uses black text at 0.5 or
        /// above, white below; pure red (255,0,0) averages 0.333 and gets white text.
        /// </summary>
        void SetAutomaticTextColor(Color buttonColor)
        {
            double colorAverage = Convert.ToDouble(buttonColor.R) / 255;
            double temp = Convert.ToDouble(buttonColor.G);
            temp = temp / 255;
            colorAverage = colorAverage + temp;


            temp = Convert.ToDouble(buttonColor.B);
            temp = temp / 255;
            colorAverage = colorAverage + temp;

            colorAverage = colorAverage / 3;

            if (colorAverage >= .5)
            {
                SetTextColor(Color.Black);
            }
            else
            {
                SetTextColor(Color.White);
            }
        }
    }
}
