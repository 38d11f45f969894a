/*
 * A planet button whose tap, after the base tap handling, opens the configured wash club address
 * in an outside viewer, and opens nothing when that address is null, empty or five characters or
 * fewer.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;
using Uri = Android.Net.Uri;

namespace TemplateApp.Controls.Planets
{
    /// <summary>
    /// Opens the wash club URL in an external viewer as a new task.
    /// </summary>
    class WashClub : PlanetButton
    {
        public WashClub(Resources resources, View ParentView) :
            base(Resource.Drawable.wash_club, Resource.Drawable.wash_club_selected, resources, ParentView) {}

        public override void OnClick(Context context)
        {
            base.OnClick(context);

            if (String.IsNullOrEmpty(LoadedData.WashClubUrl) || LoadedData.WashClubUrl.Length <= 5)
                return;

            var uri = Uri.Parse(LoadedData.WashClubUrl);
            using (var intent = new Intent(Intent.ActionView, uri))
            {
                // NewTask lets the launch work from a view's context that may not be an Activity,
                // the same case LoadSubMenu handles.
                intent
                    .AddFlags(ActivityFlags.ClearTop)
                    .AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
        }
    }
}
