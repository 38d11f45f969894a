/*
 * Builds a store-detail screen from a Location passed as JSON in the intent, filling one inflated
 * layout section by section. OnCreate reads the location, sets the store name, then runs the Apply
 * methods in a fixed order. Each one either adds a bullet TextView to its section and appends that
 * section's label to a shared header list, or hides the section. ApplyColorGradient then gives
 * each collected header its own background color in list order, so the gradient spans only the
 * sections that are shown. The Prep extension turns comma-separated feature lists into one line
 * per item before they are displayed.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System.Collections.Generic;
using TemplateApp.Classes;
using TemplateApp.Models;
using TemplateApp.Utilities;

namespace TemplateApp
{
    [Activity(Label = "Store Features", Theme = "@style/AppTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    class StoreFeaturesActivity : PatronPointsActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Inflated with a null root so it can be filled and pruned before SetContentView makes
            // it the screen; every Apply method works on this one tree.
            LinearLayout content = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.store_features, null);

            // When the intent carries no location extra, the sections are built from a freshly
            // constructed Location.
            Location location = new Location();

            // The extra must be present and non-null before it is read as a string and parsed.
            if (Intent.Extras != null && Intent.Extras.Get("location") != null)
            {
                location = JsonConvert.DeserializeObject<Location>(Intent.Extras.GetString("location"));
            }

            content.FindViewById<TextView>(Resource.Id.StoreFeatures_StoreName).Text = location.LocationName;
            content.FindViewById<TextView>(Resource.Id.StoreFeatures_StoreName).SetTextColor(LoadedData.GradientTextColor);

            // The store name is the first header, so it always takes the first gradient color;
            // each section that is shown appends its label after it.
            List<TextView> sectionHeaders = new List<TextView>
            {
                content.FindViewById<TextView>(Resource.Id.StoreFeatures_StoreName)
            };

            // Header order, and so color order, follows the order of these calls, not the order of
            // views in the layout file.
            ApplyStoreContact(ref content, location, ref sectionHeaders);
            ApplyHoursOfOperation(ref content, location, ref sectionHeaders);
            ApplyFuelTypesAvailable(ref content, location, ref sectionHeaders);
            ApplyStoreSpecialties(ref content, location, ref sectionHeaders);
            ApplyStoreAmenities(ref content, location, ref sectionHeaders);
            ApplyPaymentMethods(ref content, location, ref sectionHeaders);
            ApplyRestaurants(ref content, location, ref sectionHeaders);
            ApplyFoodBev(ref content, location, ref sectionHeaders);
            // Runs after every section has been decided, because it needs the final header count;
            // only then is the tree handed to SetContentView.
            ApplyColorGradient(ref content, ref sectionHeaders);
            SetContentView(content);

            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);
        }

        /// <summary>
        /// Home/Up closes just this activity instead of leaving the item to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Takes care of nav pane button if hit from sub nested activity
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Clears the shared sub-menu flag before the default back handling finishes the
            // activity.
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        /// <summary>
        /// Shows the phone section only when LocationPhone is non-empty, with the number passed
        /// through FormatAsPhoneNumber as its single bullet. Label and layout are first made
        /// visible; if there is nothing to show they are then hidden and removed from content, so
        /// they take no space and never reach the header list.
        /// </summary>
        private void ApplyStoreContact(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            bool hideSection = true;

            if (!string.IsNullOrEmpty(location.LocationPhone))
            {
                LinearLayout groupLayout = content.FindViewById<LinearLayout>(Resource.Id.StoreFeatures_PhoneLayout);

                TextView tvLocationPhone = GenerateTextView(location.LocationPhone.FormatAsPhoneNumber());

                groupLayout.AddView(tvLocationPhone);

                hideSection = false;
            }

            content.FindViewById(Resource.Id.StoreFeatures_PhoneLayout).Visibility = ViewStates.Visible;
            content.FindViewById(Resource.Id.StoreFeatures_PhoneLabel).Visibility = ViewStates.Visible;

            if (hideSection)
            {
                content.FindViewById(Resource.Id.StoreFeatures_PhoneLayout).Visibility = ViewStates.Gone;
                content.FindViewById(Resource.Id.StoreFeatures_PhoneLabel).Visibility = ViewStates.Gone;
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_PhoneLabel));
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_PhoneLayout));
            }
            else
            {
                content.FindViewById<TextView>(Resource.Id.StoreFeatures_PhoneLabel).SetTextColor(LoadedData.GradientTextColor);
                // Adding the label here is what gives this section a gradient color.
                sectionHeaders.Add(content.FindViewById<TextView>(Resource.Id.StoreFeatures_PhoneLabel));
            }
        }

        /// <summary>
        /// Same pattern as the phone section, but the StoreHours text is shown as is, without Prep.
        /// </summary>
        private void ApplyHoursOfOperation(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            bool hideSection = true;

            if (!string.IsNullOrEmpty(location.StoreHours))
            {
                LinearLayout groupLayout = content.FindViewById<LinearLayout>(Resource.Id.StoreFeatures_HoursOfOperationLayout);

                TextView tvStoreHours = GenerateTextView(location.StoreHours);

                groupLayout.AddView(tvStoreHours);

                hideSection = false;
            }

            content.FindViewById(Resource.Id.StoreFeatures_HoursOfOperationLayout).Visibility = ViewStates.Visible;
            content.FindViewById(Resource.Id.StoreFeatures_HoursOfOperationLabel).Visibility = ViewStates.Visible;

            if (hideSection)
            {
                content.FindViewById(Resource.Id.StoreFeatures_HoursOfOperationLayout).Visibility = ViewStates.Gone;
                content.FindViewById(Resource.Id.StoreFeatures_HoursOfOperationLabel).Visibility = ViewStates.Gone;
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_HoursOfOperationLabel));
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_HoursOfOperationLayout));
            }
            else
            {
                content.FindViewById<TextView>(Resource.Id.StoreFeatures_HoursOfOperationLabel).SetTextColor(LoadedData.GradientTextColor);
                sectionHeaders.Add(content.FindViewById<TextView>(Resource.Id.StoreFeatures_HoursOfOperationLabel));
            }
        }

        /// <summary>
        /// Fuel grades go through Prep, so "Regular,Premium" becomes two lines, and a value that is
        /// empty after Prep hides the section. Prep is called on FuelGrades, so FuelGrades must be
        /// non-null.
        /// </summary>
        private void ApplyFuelTypesAvailable(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            bool hideSection = true;

            if (!string.IsNullOrEmpty(location.FuelGrades.Prep()))
            {
                LinearLayout groupLayout = content.FindViewById<LinearLayout>(Resource.Id.StoreFeatures_FuelGradesLayout);

                TextView tvStoreFuelGrades = GenerateTextView(location.FuelGrades.Prep());

                groupLayout.AddView(tvStoreFuelGrades);

                hideSection = false;
            }

            content.FindViewById(Resource.Id.StoreFeatures_FuelGradesLayout).Visibility = ViewStates.Visible;
            content.FindViewById(Resource.Id.StoreFeatures_FuelGradesLabel).Visibility = ViewStates.Visible;

            if (hideSection)
            {
                content.FindViewById(Resource.Id.StoreFeatures_FuelGradesLayout).Visibility = ViewStates.Gone;
                content.FindViewById(Resource.Id.StoreFeatures_FuelGradesLabel).Visibility = ViewStates.Gone;
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_FuelGradesLayout));
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_FuelGradesLabel));
            }
            else
            {
                content.FindViewById<TextView>(Resource.Id.StoreFeatures_FuelGradesLabel).SetTextColor(LoadedData.GradientTextColor);
                sectionHeaders.Add(content.FindViewById<TextView>(Resource.Id.StoreFeatures_FuelGradesLabel));
            }
        }

        /// <summary>
        /// Hides and removes the sports-team label and the game-membership layout every time,
        /// without reading location or adding any header.
        /// </summary>
        private void ApplyStoreSpecialties(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            content.FindViewById(Resource.Id.StoreFeatures_SportsTeamsAvailableLabel).Visibility = ViewStates.Gone;
            content.FindViewById(Resource.Id.StoreFeatures_GameMembershipAvailableLayout).Visibility = ViewStates.Gone;
            content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_GameMembershipAvailableLayout));
            content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_SportsTeamsAvailableLabel));
        }

        /// <summary>
        /// The label is colored and registered inside the non-empty branch. No Visible state is
        /// set, so a shown section keeps the visibility its layout file gives it. When empty, label
        /// and layout are hidden and removed.
        /// </summary>
        private void ApplyStoreAmenities(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            bool hideSection = true;

            if (!string.IsNullOrEmpty(location.Amenities.Prep()))
            {
                LinearLayout groupLayout = content.FindViewById<LinearLayout>(Resource.Id.StoreFeatures_StoreAmenitiesLayout);

                TextView tvStoreAmenities = GenerateTextView(location.Amenities.Prep());

                groupLayout.AddView(tvStoreAmenities);
                content.FindViewById<TextView>(Resource.Id.StoreFeatures_StoreAmenitiesLabel).SetTextColor(LoadedData.GradientTextColor);
                sectionHeaders.Add(content.FindViewById<TextView>(Resource.Id.StoreFeatures_StoreAmenitiesLabel));

                hideSection = false;
            }

            if (hideSection )
            {
                content.FindViewById(Resource.Id.StoreFeatures_StoreAmenitiesLabel).Visibility = ViewStates.Gone;
                content.FindViewById(Resource.Id.StoreFeatures_StoreAmenitiesLayout).Visibility = ViewStates.Gone;
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_StoreAmenitiesLayout));
                content.RemoveView(content.FindViewById(Resource.Id.StoreFeatures_StoreAmenitiesLabel));

            }
        }

        /// <summary>
        /// Unlike the sections above, an empty payment-methods section is only set to Gone and
        /// stays in the tree, where it takes no space. When shown, label and layout are set Visible
        /// explicitly.
        /// </summary>
        private void ApplyPaymentMethods(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            bool hideSection = true;

            if (!string.IsNullOrEmpty(location.PaymentMethods.Prep()))
            {
                LinearLayout groupLayout = content.FindViewById<LinearLayout>(Resource.Id.StoreFeatures_PaymentMethodsLayout);

                TextView tvPaymentMethods = GenerateTextView(location.PaymentMethods.Prep());

                groupLayout.AddView(tvPaymentMethods);

                hideSection = false;
            }

            if (hideSection)
            {
                content.FindViewById(Resource.Id.StoreFeatures_PaymentMethodsLayout).Visibility = ViewStates.Gone;
                content.FindViewById(Resource.Id.StoreFeatures_PaymentMethodsLabel).Visibility = ViewStates.Gone;
            }
            else
            {
                content.FindViewById(Resource.Id.StoreFeatures_PaymentMethodsLayout).Visibility = ViewStates.Visible;
                content.FindViewById(Resource.Id.StoreFeatures_PaymentMethodsLabel).Visibility = ViewStates.Visible;

                content.FindViewById<TextView>(Resource.Id.StoreFeatures_PaymentMethodsLabel).SetTextColor(LoadedData.GradientTextColor);
                sectionHeaders.Add(content.FindViewById<TextView>(Resource.Id.StoreFeatures_PaymentMethodsLabel));
            }
        }

        /// <summary>
        /// Same structure as payment methods, driven by the Restaurants text.
        /// </summary>
        private void ApplyRestaurants(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            bool hideSection = true;

            if (!string.IsNullOrEmpty(location.Restaurants.Prep()))
            {
                LinearLayout groupLayout = content.FindViewById<LinearLayout>(Resource.Id.StoreFeatures_RestaurantsLayout);

                TextView tvRestaurants = GenerateTextView(location.Restaurants.Prep());

                groupLayout.AddView(tvRestaurants);

                hideSection = false;
            }

            if (hideSection)
            {
                content.FindViewById(Resource.Id.StoreFeatures_RestaurantsLayout).Visibility = ViewStates.Gone;
                content.FindViewById(Resource.Id.StoreFeatures_RestaurantsLabel).Visibility = ViewStates.Gone;
            }
            else
            {
                content.FindViewById(Resource.Id.StoreFeatures_RestaurantsLayout).Visibility = ViewStates.Visible;
                content.FindViewById(Resource.Id.StoreFeatures_RestaurantsLabel).Visibility = ViewStates.Visible;

                content.FindViewById<TextView>(Resource.Id.StoreFeatures_RestaurantsLabel).SetTextColor(LoadedData.GradientTextColor);
                sectionHeaders.Add(content.FindViewById<TextView>(Resource.Id.StoreFeatures_RestaurantsLabel));
            }
        }

        /// <summary>
        /// Same structure again, but the shown branch sets no visibility, so label and layout keep
        /// whatever visibility the layout file gives them.
        /// </summary>
        private void ApplyFoodBev(ref LinearLayout content, Location location, ref List<TextView> sectionHeaders)
        {
            bool hideSection = true;

            if (!string.IsNullOrEmpty(location.FoodBeverages.Prep()))
            {
                LinearLayout groupLayout = content.FindViewById<LinearLayout>(Resource.Id.StoreFeatures_FoodLayout);

                TextView tvFoodBeverages = GenerateTextView(location.FoodBeverages.Prep());

                groupLayout.AddView(tvFoodBeverages);

                hideSection = false;
            }

            if (hideSection)
            {
                content.FindViewById(Resource.Id.StoreFeatures_FoodLayout).Visibility = ViewStates.Gone;
                content.FindViewById(Resource.Id.StoreFeatures_FoodLabel).Visibility = ViewStates.Gone;
            }
            else
            {
                content.FindViewById<TextView>(Resource.Id.StoreFeatures_FoodLabel).SetTextColor(LoadedData.GradientTextColor);
                sectionHeaders.Add(content.FindViewById<TextView>(Resource.Id.StoreFeatures_FoodLabel));
            }
        }

        /// <summary>
        /// Requests one color per header from GenerateGradientList and paints header i with
        /// gradient[i]. With the store name and three shown sections, four colors are requested,
        /// and the store name gets the first.
        /// </summary>
        private void ApplyColorGradient(ref LinearLayout content, ref List<TextView> sectionHeaders)
        {
            int count = sectionHeaders.Count;
            List<Android.Graphics.Color> gradient = StaticUtilities.GenerateGradientList(count);

            if (sectionHeaders.Count != count)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Console.WriteLine("Error: Number of colors does not match number of sections");
                }
                return;
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    sectionHeaders[i].SetBackgroundColor(gradient[i]);
                }
            }
        }

        /// <summary>
        /// Each call inflates a fresh bullet view whose root is cast to TextView, so the layout's
        /// root must be one. Inflating with a null parent drops the root's layout_ attributes, and
        /// AddView then gives the view the group's default layout parameters.
        /// </summary>
        private TextView GenerateTextView(string text)
        {
            TextView tv = (TextView)LayoutInflater.Inflate(Resource.Layout.span_store_features_bullet, null);
            tv.Text = text;

            return tv;
        }

    }


    public static class StoreFeaturesExtensionMethods
    {
        /// <summary>
        /// Removes every "^", turns each comma into a newline, then trims whitespace at both ends,
        /// newlines included. For "Car Wash, ATM^," the steps give "Car Wash, ATM,", then "Car
        /// Wash\n ATM\n", then "Car Wash\n ATM". The input must be non-null because Replace is
        /// called on it.
        /// </summary>
        public static string Prep(this string init)
        {
            return init.Replace("^", "").Replace(",", "\n").Trim();
        }
    }

}
