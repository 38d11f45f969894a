/*
 * Planet button with the feedback images that opens the feedback form, the same screen the Send
 * Feedback moon loads.
 */
using Android.Content;
using Android.Content.Res;
using TemplateApp.Utilities;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    /// <summary>
    /// Opens the feedback form.
    /// </summary>
    class Feedback : PlanetButton
    {
        public Feedback(Resources resources, View parentView) :
            base(Resource.Drawable.feedback, Resource.Drawable.feedback_selected, resources, parentView) {}

        public override void OnClick(Context context)
        {
            base.OnClick(context);

            // Loaded as a sub-screen through the shared loader, like the other in-app
            // destinations.
            StaticUtilities.LoadSubMenu(context, typeof(FeedbackActivity));
        }
    }
}
