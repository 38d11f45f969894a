using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Signed-in users go to the profile form; everyone else goes to rewards sign-in.
	/// </summary>
	class Profile : MoonButton
	{
		public Profile(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Profile";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			if (StaticUtilities.UserSignedIn)
			{
				StaticUtilities.LoadSubMenu(context, typeof(EditProfileActivity));
			}
			else
			{
				StaticUtilities.LoadSubMenu(context, typeof(MyRewardsActivity));
			}
		}
	}
}
