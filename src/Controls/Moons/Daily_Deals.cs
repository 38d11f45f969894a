using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the deals screen on its daily deals tab.
	/// </summary>
	class Daily_Deals : MoonButton
	{
		public Daily_Deals(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Daily Deals";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			DealsCouponsActivity.initialBody = "daily";
			StaticUtilities.LoadSubMenu(context, typeof(DealsCouponsActivity));
		}
	}
}
