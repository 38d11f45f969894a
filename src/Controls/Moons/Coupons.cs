/*
 * Sets the deals screen's shared starting-tab value to coupons, then opens that screen as a sub
 * menu from the tapped moon.
 */
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the deals screen on its coupons tab.
	/// </summary>
	class Coupons : MoonButton
	{
		public Coupons(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Coupons";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			// Assigned before the screen is loaded, so that screen can open on the coupons tab.
			DealsCouponsActivity.initialBody = "coupons";
			StaticUtilities.LoadSubMenu(context, typeof(DealsCouponsActivity));
		}
	}
}
