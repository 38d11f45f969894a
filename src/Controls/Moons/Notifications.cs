/*
 * Moon button that opens the notifications inbox as a sub-screen.
 */
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Opens the inbox of stored messages.
	/// </summary>
	class Notifications : MoonButton
	{
		public Notifications(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Notifications";
		}

		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			// Qualified in full because this file has no using for the Activities namespace.
			StaticUtilities.LoadSubMenu(context, typeof(TemplateApp.Activities.NotificationsActivity));
		}
	}
}
