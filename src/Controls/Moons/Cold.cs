using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the deli screen on its cold tab.
	/// </summary>
	class Cold : MoonButton
	{
		public Cold(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Cold";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			DeliHotColdCouponsActivity.initialBody = "cold";
			StaticUtilities.LoadSubMenu(context, typeof(DeliHotColdCouponsActivity));
		}
	}
}
