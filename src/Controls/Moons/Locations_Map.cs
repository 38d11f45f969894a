using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the locations screen on its map tab.
	/// </summary>
	class Locations_Map : MoonButton
	{
		public Locations_Map(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Map";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			NearMeActivity.initialBody = "map";
			StaticUtilities.LoadSubMenu(context, typeof(NearMeActivity));
		}
	}
}
