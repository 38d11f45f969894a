/*
 * A moon button titled Stores whose click does only the base button handling; it sets no body and
 * loads no screen.
 */
using Android.Content.Res;
using Android.Views;
using TemplateApp.Controls.Moons;
using TemplateApp.Utilities;
using static Android.Views.View;
using TemplateApp.Models;
using System.Net.Http;

namespace TemplateApp.Controls.Moons
{
	class Stores : MoonButton
	{
		public Stores(Resources pRes, View ParentView) : base(pRes, ParentView)
		{
			Title = "Stores";
		}
		public override void OnClick(Android.Content.Context context)
		{
			base.OnClick(context);
        }

	}
}
