using System;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;
using Uri = Android.Net.Uri;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Configured coupon link one: shows its configured text and opens its URL in an external viewer
	/// as a new task.
	/// </summary>
	class CouponMoonOne : MoonButton
	{
		public CouponMoonOne(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = LoadedData.CouponMoonOneText;
		}

		public override void OnClick(Context context)
		{
			base.OnClick(context);

			if (String.IsNullOrEmpty(LoadedData.CouponMoonOneUrl))
				return;

			var uri = Uri.Parse(LoadedData.CouponMoonOneUrl);
			using (var intent = new Intent(Intent.ActionView, uri))
			{
				// NewTask is needed because the context might not be an Activity.
				intent.AddFlags(ActivityFlags.ClearTop).AddFlags(ActivityFlags.NewTask);
				context.StartActivity(intent);
			}
		}
	}
}
