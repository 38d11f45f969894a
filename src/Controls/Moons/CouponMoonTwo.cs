using System;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using TemplateApp.Utilities;
using Uri = Android.Net.Uri;

namespace TemplateApp.Controls.Moons
{
	/// <summary>
	/// Configured coupon link two: shows its configured text and opens its URL in an external viewer
	/// as a new task.
	/// </summary>
	class CouponMoonTwo : MoonButton
	{
		public CouponMoonTwo(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = LoadedData.CouponMoonTwoText;
		}

		public override void OnClick(Context context)
		{
			base.OnClick(context);

			if (String.IsNullOrEmpty(LoadedData.CouponMoonTwoUrl))
				return;

			var uri = Uri.Parse(LoadedData.CouponMoonTwoUrl);
			using (var intent = new Intent(Intent.ActionView, uri))
			{
				// NewTask is needed because the context might not be an Activity.
				intent.AddFlags(ActivityFlags.ClearTop).AddFlags(ActivityFlags.NewTask);
				context.StartActivity(intent);
			}
		}
	}
}
