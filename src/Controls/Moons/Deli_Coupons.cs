/*
 * Moon button that opens the deli screen with its coupons tab chosen.
 */
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the deli screen on its coupons tab.
	/// </summary>
	class Deli_Coupons : MoonButton
	{
		public Deli_Coupons(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Deli Coupons";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			// The starting tab travels in a shared static field, so it must be set before the
			// screen is loaded.
			DeliHotColdCouponsActivity.initialBody = "deli coupons";
			StaticUtilities.LoadSubMenu(context, typeof(DeliHotColdCouponsActivity));
		}
	}
}
