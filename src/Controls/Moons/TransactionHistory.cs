using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Signed-in users go to their transaction history; everyone else goes to rewards sign-in.
	/// </summary>
	class TransactionHistory : MoonButton
	{
		public TransactionHistory(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Transaction History";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			if (StaticUtilities.UserSignedIn)
			{
				StaticUtilities.LoadSubMenu(context, typeof(TransactionHistoryActivity));
			}
			else
			{
				StaticUtilities.LoadSubMenu(context, typeof(MyRewardsActivity));
			}
		}
	}
}
