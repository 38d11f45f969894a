using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the rewards card, which shows the sign-in form to a signed-out user.
	/// </summary>
	class MyRewardsCard : MoonButton
	{
		public MyRewardsCard(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "My Rewards Card";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			StaticUtilities.LoadSubMenu(context, typeof(MyRewardsActivity));
		}
	}
}
