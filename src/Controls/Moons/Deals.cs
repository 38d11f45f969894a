/*
 * A moon button titled Deals. Its click runs the base button handling, marks the deals/coupons
 * screen to open on its deals body, and then loads that screen as a submenu.
 */
using Android.Content.Res;
using Android.Views;
using TemplateApp.Controls.Moons;
using TemplateApp.Utilities;
using static Android.Views.View;
using TemplateApp.Models;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using SQLite;

namespace TemplateApp.Controls.Moons
{
	class Deals : MoonButton
	{
		public Deals(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Deals";

		}
		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
			// This static value is set before the submenu load below, so it is already in place
			// when that call runs.
			DealsCouponsActivity.initialBody = "deals";
			StaticUtilities.LoadSubMenu(context, typeof(DealsCouponsActivity));
		}
		
	}
}
