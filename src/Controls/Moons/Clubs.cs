using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Signed-in users go to clubs; everyone else goes to rewards sign-in.
	/// </summary>
	class Clubs : MoonButton
	{
		public Clubs(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Clubs";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			if (StaticUtilities.UserSignedIn)
			{
				StaticUtilities.LoadSubMenu(context, typeof(ClubsActivity));
			}
			else
			{
				StaticUtilities.LoadSubMenu(context, typeof(MyRewardsActivity));
			}
		}
	}
}
