using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Planets
{
    /// <summary>
    /// Center of the points moons. It draws the signed-in member's point balance, as last stored by
    /// the points refresh, over its bitmap; a tap only toggles the moons.
    /// </summary>
    class PointsPlanet : PlanetButton
    {
        public PointsPlanet(Resources resources, View parentView) :
            base(Resource.Drawable.points, Resource.Drawable.points_selected, resources, parentView) {}

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            if (!LoadedData.ShowPoints || !StaticUtilities.UserSignedIn)
                return;

            // Sign-out stores a blank balance, which draws nothing.
            if (!DeviceSpecRepository.TryGetDeviceSpecValue("UserCardPointBalance", out string balance) || string.IsNullOrEmpty(balance))
                return;

            using (Paint textPaint = new Paint { TextSize = LoadedData.PointPlanetTextSize, Color = LoadedData.PlanetTextColor })
            {
                textPaint.SetTypeface(StaticUtilities.TextFont);
                textPaint.TextAlign = Paint.Align.Center;
                // The balance sits on the center line and a label at half its size one line below.
                canvas.DrawText(balance, position[0], position[1], textPaint);
                textPaint.TextSize = LoadedData.PointPlanetTextSize / 2;
                canvas.DrawText("POINTS", position[0], position[1] + textPaint.TextSize * 1.5f, textPaint);
            }
        }
    }
}
