/*
 * Planet button with the on-the-go images that opens the configured ordering URL in an external
 * app as a new task.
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
    /// Opens the on-the-go ordering URL in an external viewer as a new task.
    /// </summary>
    class PatronOnTheGo : PlanetButton
    {
        public PatronOnTheGo(Resources resources, View ParentView) :
            base(Resource.Drawable.patron_on_the_go, Resource.Drawable.patron_on_the_go_selected, resources, ParentView) {}

        public override void OnClick(Context context)
        {
            base.OnClick(context);

            // A missing URL, or one of at most five characters, is treated as unset and the tap
            // ends here: a 5-character value returns, while a 6-character one launches.
            if (String.IsNullOrEmpty(LoadedData.POTGUrl) || LoadedData.POTGUrl.Length <= 5)
                return;

            var uri = Uri.Parse(LoadedData.POTGUrl);
            // The using block disposes the intent wrapper once the launch call returns.
            using (var intent = new Intent(Intent.ActionView, uri))
            {
                intent
                    .AddFlags(ActivityFlags.ClearTop)
                    .AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
        }
    }
}
