using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the deli screen on its hot tab.
	/// </summary>
	class Hot : MoonButton
	{
		public Hot(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Hot";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			DeliHotColdCouponsActivity.initialBody = "hot";
			StaticUtilities.LoadSubMenu(context, typeof(DeliHotColdCouponsActivity));
		}
	}
}
