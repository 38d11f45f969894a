using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the locations screen on its list tab, which shows the store details when there is only one store.
	/// </summary>
	class Locations_List : MoonButton
	{
		public Locations_List(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Locations";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			NearMeActivity.initialBody = "list";
			StaticUtilities.LoadSubMenu(context, typeof(NearMeActivity));
		}
	}
}
