/*
 * Moon button that opens the feedback form as a sub-screen, the same screen the feedback planet
 * loads.
 */
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the feedback form.
	/// </summary>
	class SendFeedbackMoon : MoonButton
	{
		public SendFeedbackMoon(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Send Feedback";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			StaticUtilities.LoadSubMenu(context, typeof(FeedbackActivity));
		}
	}
}
