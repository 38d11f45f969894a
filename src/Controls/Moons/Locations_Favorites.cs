/*
 * Moon button that opens the locations screen with its favorites tab chosen.
 */
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the locations screen on its favorites tab.
	/// </summary>
	class Locations_Favorites : MoonButton
	{
		public Locations_Favorites(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Favorites";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			// Set before loading, because the screen's starting tab is passed through this shared
			// static field and not through the load call.
			NearMeActivity.initialBody = "favorites";
			StaticUtilities.LoadSubMenu(context, typeof(NearMeActivity));
		}
	}
}
