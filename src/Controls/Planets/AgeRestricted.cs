/*
 * Opens one of three age-related screens on click, chosen from LoadedData settings and, when no
 * TalrizoSoleOdaId is loaded, from two flags read from the first row of an account lookup. When
 * there is no id, neither flag is set, and there is no nonzero CyrotorDppLevel paired with an
 * ExternalMobileUrl, the click opens nothing.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.Views;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using Uri = Android.Net.Uri;

namespace TemplateApp.Controls.Planets
{
    class AgeRestricted: PlanetButton
	{
		public AgeRestricted(Resources resources, View parentView) :
			base(Resource.Drawable.age_restricted, Resource.Drawable.age_restricted_selected, resources, parentView) {}

        public override async void OnClick(Context context)
        {
            base.OnClick(context);

            // These stay "N" unless the lookup runs and its first row holds exactly "Y"; a null
            // result or a result with no rows leaves both at "N".
            string odaEnabled = "N";
            string eaivEnabled = "N";

            if (string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId))
            {
                // The UI thread stays free while the account lookup runs, and the screen opens when it returns.
                var accountIDByAccountIDResults = await SharedClient.SelectAccountIDByAccountID(StaticUtilities.StaticAccountIdString);

                if (accountIDByAccountIDResults != null && accountIDByAccountIDResults.Rows.Count > 0)
                {
                    var accountResult = accountIDByAccountIDResults.Rows[0];
                    if (accountResult["oda_enabled_flag"].ToString() == "Y")
                        odaEnabled = "Y";
                    if (accountResult["eaiv_enabled_flag"].ToString() == "Y")
                        eaivEnabled = "Y";
                }
            }

            // && binds tighter than ||, so the last two tests form one term: a level other than
            // "0" together with a non-empty URL.
            if (!string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId) ||
                eaivEnabled != "N" ||
                odaEnabled != "N" ||
                LoadedData.CyrotorDppLevel != "0" &&
                !string.IsNullOrEmpty(LoadedData.ExternalMobileUrl))
            {
                // With no id, eaiv "Y", oda "N" and level "0", AgeVerifyActivity opens; with an
                // id, level "2" and a URL set, ChooseAgeRestrictedActivity opens instead.
                if (string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId) &&
                    eaivEnabled == "Y" &&
                    odaEnabled == "N" &&
                    (LoadedData.CyrotorDppLevel == "0" ||
                     string.IsNullOrEmpty(LoadedData.ExternalMobileUrl)))
                    StaticUtilities.LoadSubMenu(context, typeof(AgeVerifyActivity));
                else if (LoadedData.CyrotorDppLevel == "0" || string.IsNullOrEmpty(LoadedData.ExternalMobileUrl))
                    StaticUtilities.LoadSubMenu(context, typeof(AgeRestrictedActivity));
                else
                    StaticUtilities.LoadSubMenu(context, typeof(ChooseAgeRestrictedActivity));
            }
        }
    }
}
