using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the point-redemption list, which is the daily deals tab of the deals screen.
	/// </summary>
	class Redeem : MoonButton
	{
		public Redeem(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Redeem";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			DealsCouponsActivity.initialBody = "daily";
			StaticUtilities.LoadSubMenu(context, typeof(DealsCouponsActivity));
		}
	}
}
