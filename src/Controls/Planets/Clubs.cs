/*
 * Sends signed-in users to the clubs screen and everyone else to the rewards screen when clicked,
 * after the base click handling runs.
 */
using Android.Content;
using Android.Content.Res;
using TemplateApp.Utilities;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    class Clubs : PlanetButton
    {
        public Clubs(Resources resources, View parentView) :
            base(Resource.Drawable.clubs, Resource.Drawable.clubs_selected, resources, parentView) {}

        public override void OnClick(Context context)
        {
            base.OnClick(context);

            // Sign-in state is read at click time, so it reflects the current session.
            if (StaticUtilities.UserSignedIn)
            {
                StaticUtilities.LoadSubMenu(context, typeof(ClubsActivity));
            }
            else
            {
                StaticUtilities.LoadSubMenu(context, typeof(MyRewardsActivity));
            }
        }
    }
}
