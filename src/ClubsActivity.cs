/*
 * Shows the user's card clubs. GetDataForActivity looks up the stored card number, decrypts it and
 * fetches that card's clubs into cardClubs. LoadActivityContent then sorts them by progress and
 * shows the furthest-along club as a featured progress circle, with the others as inflated list
 * rows. If there are no clubs, it shows a prompt layout instead. The entries list keeps the
 * inflated rows so they can be disposed on refresh and in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using TemplateApp.Controls;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TemplateApp
{
    [Activity(Label = "ClubsActivity", ParentActivity = typeof(MyRewardsActivity), Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ClubsActivity : NeedsInternetActivity
    {
        List<LinearLayout> entries { get; set; }
        
        /// <summary>
        /// Starts empty so that, when no card number is stored and nothing is fetched,
        /// LoadActivityContent sees a count of zero and shows the prompt layout.
        /// </summary>
        List<CardClub> cardClubs = new List<CardClub>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnDestroy()
        {
            // Disposes every inflated row and then drops both lists, so no views or club data stay
            // referenced after the activity is destroyed.
            if (entries != null)
            {
                foreach (var entry in entries)
                {
                    entry?.Dispose();
                }
                entries.Clear();
            }
            entries = null;

            cardClubs?.Clear();
            cardClubs = null;
            
            base.OnDestroy();
        }

        protected override string PageTitle => "Clubs";

        protected override async Task GetDataForActivity()
        {
            string userCardNumber = StaticUtilities.Decrypt(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardNumber").KeyValue);

            // An empty decrypted card number skips the fetch, and cardClubs keeps whatever it
            // already held.
            if (userCardNumber != "")
            {
                // Because of ConfigureAwait(false), the rest of the method may run off the UI
                // thread. That rest only assigns the field and touches no views.
                cardClubs = await SharedClient.GetClubsByCardNumber(userCardNumber).ConfigureAwait(false);
            }
        }

        protected override void LoadActivityContent()
        {
            entries = new List<LinearLayout>();

            if (cardClubs.Count > 0)
            {
                // Sorts clubs in descending order of CurrentAmount/Requirement. For example, with
                // x at 3/10 and y at 8/10, the difference is 0.8 - 0.3 = 0.5 > 0. The comparer
                // returns 1, so y (8/10) comes first.
                cardClubs.Sort((x, y) =>
                {
                    double xPercent = (Convert.ToDouble(x.CurrentAmount)) / (Convert.ToDouble(x.Requirement));
                    double difference = (Convert.ToDouble(y.CurrentAmount)) / (Convert.ToDouble(y.Requirement)) - xPercent;
                    if (difference < 0)
                    {
                        return -1;
                    }
                    else if (difference > 0)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                });

                SetContentView(Resource.Layout.clubs_feature);

                // After the sort, index 0 is the club closest to completion, and it becomes the
                // featured item.
                FindViewById<ProgressCircle>(Resource.Id.progressClubImage).SetProgress((Convert.ToDouble(cardClubs[0].CurrentAmount)) / Convert.ToDouble(cardClubs[0].Requirement));
                // The "current/required" text shows only while the club is incomplete. Once the
                // requirement is met, the text is hidden.
                if (cardClubs[0].CurrentAmount < cardClubs[0].Requirement)
                {
                    FindViewById<TextView>(Resource.Id.txtFeatureInfo).Text = $"{cardClubs[0].CurrentAmount}/{cardClubs[0].Requirement}";
                    FindViewById<TextView>(Resource.Id.txtFeatureInfo).Visibility = ViewStates.Visible;
                    FindViewById<TextView>(Resource.Id.txtFeatureInfo).SetTextColor(LoadedData.ClubsTextColor);
                }
                else
                {
                    FindViewById<TextView>(Resource.Id.txtFeatureInfo).Visibility = ViewStates.Gone;
                }
                // The club image loads when the club is complete, or always if
                // LoadedData.AlwaysShowClubImage is set.
                if (cardClubs[0].CurrentAmount >= cardClubs[0].Requirement || LoadedData.AlwaysShowClubImage)
                {
                    FindViewById<ProgressCircle>(Resource.Id.progressClubImage).LoadImageBitmap($"{SharedClient._baseUrl}LoyaltyPromoImages/{cardClubs[0].ImageFileName}");
                }
                FindViewById<TextView>(Resource.Id.txtFeatureDesc).Text = cardClubs[0].PromoDesc;
                FindViewById<TextView>(Resource.Id.txtFeatureDesc).SetTextColor(LoadedData.ClubsTextColor);

                LinearLayout ClubsListLayout = FindViewById<LinearLayout>(Resource.Id.layoutClubsList);
                GenerateClubsList(ref ClubsListLayout);
            }
            else
            {
                // With no clubs, the prompt layout replaces the feature layout.
                SetContentView(Resource.Layout.club_prompt);
            }

            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, RefreshButtonPressed);
        }

        private void GenerateClubsList(ref LinearLayout ClubsListLayout)
        {
            // Disposes and clears rows from an earlier load so that a refresh doesn't pile up
            // rows.
            foreach (var entry in entries)
            {
                entry?.Dispose();
            }
            entries.Clear();
            
            // Starts at 1 because index 0 is already shown as the featured club.
            for (int i = 1; i < cardClubs.Count; ++i)
            {
                LinearLayout entry = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.promo_list_item_clubs, null);

                entry.FindViewById<TextView>(Resource.Id.txtCurrentRequiredActivity).Text = $"{cardClubs[i].CurrentAmount}/{cardClubs[i].Requirement}";
                entry.FindViewById<TextView>(Resource.Id.txtCurrentRequiredActivity).SetTextColor(LoadedData.ClubsTextColor);
                // The float cast makes the division give a fraction. For example, 3 of 10 gives
                // 0.3 rather than an integer quotient.
                entry.FindViewById<ProgressMeter>(Resource.Id.progressPromoPercent).SetProgress(((float)cardClubs[i].CurrentAmount) / cardClubs[i].Requirement);
                entry.FindViewById<TextView>(Resource.Id.txtPromoName).Text = cardClubs[i].PromoDesc;
                entry.FindViewById<TextView>(Resource.Id.txtPromoName).SetTextColor(LoadedData.ClubsTextColor);
                entry.FindViewById<ImageView>(Resource.Id.imgPromo).ApplyLoyaltyPromoImage(cardClubs[i].ImageFileName, true, 256, 256);

                ClubsListLayout.AddView(entry);

                // Keeps the row returned by AdjustForScreen, so that is the object OnDestroy and
                // the next refresh dispose.
                entries.Add(entry.AdjustForScreen() as LinearLayout);
            }
        }
    }
}
