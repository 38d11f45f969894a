using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the deals screen on its in-store promos tab.
	/// </summary>
	class In_Store_Promos : MoonButton
	{
		public In_Store_Promos(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "In-Store Promos";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			DealsCouponsActivity.initialBody = "promos";
			StaticUtilities.LoadSubMenu(context, typeof(DealsCouponsActivity));
		}
	}
}
