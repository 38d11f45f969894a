/*
 * Opens the loaded delivery URL in a viewing app on click and skips URLs of five characters or
 * fewer; NewTask lets it start from a context that is not an Activity.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.Views;
using TemplateApp.Utilities;
using Uri = Android.Net.Uri;

namespace TemplateApp.Controls.Planets
{
	class Delivery : PlanetButton
	{
		public Delivery(Resources resources, View ParentView) :
			base(Resource.Drawable.delivery, Resource.Drawable.delivery_selected, resources, ParentView) { }

		public override void OnClick(Context context)
        {
			base.OnClick(context);

			if (String.IsNullOrEmpty(LoadedData.DeliveryUrl) || LoadedData.DeliveryUrl.Length <= 5)
				return;

			var uri = Uri.Parse(LoadedData.DeliveryUrl);
			using (var intent = new Intent(Intent.ActionView, uri))
			{
				intent.AddFlags(ActivityFlags.ClearTop).AddFlags(ActivityFlags.NewTask);
				context.StartActivity(intent);
			}
		}
    }
}
