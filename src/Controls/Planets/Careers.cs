/*
 * Opens the loaded careers URL in a viewing app on click, after the base click handling.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.Views;
using TemplateApp.Utilities;
using Uri = Android.Net.Uri;

namespace TemplateApp.Controls.Planets
{
    class Careers : PlanetButton
    {
        public Careers(Resources resources, View ParentView) : 
            base(Resource.Drawable.careers, Resource.Drawable.careers_selected, resources, ParentView) {}

        public override void OnClick(Context context)
        {
            base.OnClick(context);

            // A URL of five characters or fewer is ignored, so an empty or very short setting
            // opens nothing.
            if (String.IsNullOrEmpty(LoadedData.CareersUrl) || LoadedData.CareersUrl.Length <= 5)
                return;

            var uri = Uri.Parse(LoadedData.CareersUrl);
            using (var intent = new Intent(Intent.ActionView, uri))
            {
                // NewTask lets StartActivity run from a context that is not an Activity.
                intent
                    .AddFlags(ActivityFlags.ClearTop)
                    .AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
        }
    }
}
