using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TemplateApp.Adapters;
using TemplateApp.Controls;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;

namespace TemplateApp
{
    [Activity(Label = "DeliActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class DeliHotColdCouponsActivity : NeedsInternetActivity
    {
        //tells the activity which body content to start off with
        public static string initialBody;

        //tells the activity which body content is being displayed currently
        string currentBody;

        //indicates the title of the activity header
        protected override string PageTitle => initialBody == "deli coupons" ? "Deli Coupons" : "Deli";

        #region MAIN_ACTIVITY_METHODS

        //creates the activity from XML and attaches controls to XML controls
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        //gets data needed for the activity (asyncronously)
        protected override async Task GetDataForActivity()
        {
            // Coupons and deals load at the same time. After ConfigureAwait(false) the rest of
            // this method may not run on the UI thread, so no view work may be added after the
            // await.
            var tasks = new List<Task> {
                DataLoader.LoadCoupons(),
                DataLoader.LoadDeals()
            };
            //fires all tasks off at once, then waits for them all to complete
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        //after data is returned
        //this will load the activity content
        protected override void LoadActivityContent()
        {
            try
            {
                Initialize();
                SetLayout(initialBody);
            }
            catch (Exception ex)
            {
                // A failure while building the layout is logged only with a debugger attached; the
                // user is told by a toast and the screen is left as it was.
                if (Debugger.IsAttached) Console.WriteLine(ex);
                Toast.MakeText(ApplicationContext, "Unexpected error occurred.\nPlease try again later.", ToastLength.Long).Show();
            }
        }

        //overrides the default refresh method, but calls the base refresh method
        protected override void RefreshButtonPressed(object sender, EventArgs e)
        {
            // Saves the tab on screen so a reload rebuilds that tab through SetLayout(initialBody)
            // instead of the one the screen was first opened with.
            initialBody = currentBody;
            base.RefreshButtonPressed(sender, e);
        }

        //method used for to perform actions before activity content is loaded
        protected virtual void Initialize() { }
        #endregion

        #region ANDROID_EVENT_METHODS

        //overrides back button press
        public override void OnBackPressed()
        {
            // Leaving by back or by up both clear the sub-menu flag, so the two exits must stay in
            // step.
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        //overrides the default navigate up method
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    // Cleared after Finish. Finish does not end this method, so the flag is still
                    // reset.
                    StaticUtilities.InSubMenu = false;
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion

        #region GENERATING_LAYOUT

        //generates the layout based on the body provided
        protected void SetLayout(string newBody)
        {
            // Lowercased so the switch matches any casing. An unknown body still wires the
            // navigation and sets the content, but the body stays empty and the title is not
            // changed.
            newBody = newBody.ToLower();

            //pull up a new instance of the whole page layout
            LinearLayout preContent = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.preview_DELI_SCREEN_BODY, null, false);

            switch (newBody)
            {
                case "hot":
                    //generate hot content
                    GenerateDeliHotContent(ref preContent);
                    break;
                case "cold":
                    //generate cold content
                    GenerateDeliColdContent(ref preContent);
                    break;
                case "deli coupons":
                    //generate deli coupons
                    GenerateDeliCouponsContent(ref preContent);
                    break;
            }
            //attach events to the navigation buttons
            preContent.FindViewById<TextView>(Resource.Id.deliHotTV).Click += GotoDeliHot;
            preContent.FindViewById<TextView>(Resource.Id.deliColdTV).Click += GotoDeliCold;
            preContent.FindViewById<TextView>(Resource.Id.deliCouponsTV).Click += GotoDeliCoupons;
            //the navigation bar takes the primary color
            preContent.FindViewById(Resource.Id.navigationBar).SetBackgroundColor(LoadedData.PrimaryColor);

            SetContentView(preContent);
            // Stores the lowercased name, which RefreshButtonPressed then writes back into
            // initialBody.
            currentBody = newBody;
            
            //sets up all the default sub-activity stuff
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, RefreshButtonPressed);

            //trying to prevent memory leaks
            preContent.Dispose();
            // preContent is disposed only after SetContentView and the sub-activity setup, which
            // are the last steps that use it.
            GC.Collect();
        }

        //generates the deli hot list content
        protected virtual void GenerateDeliHotContent (ref LinearLayout content)
        {
            //this generates the content of recycler views, which is what creates a list view in Android's world
            var rV = new RecyclerView(this)
            {
                LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, //layout width (match parent)
                    ViewGroup.LayoutParams.WrapContent  //layout height (auto size based on content),
                )
            };
            //assigning a layout manager to the recycler view
            var layoutMng = new LinearLayoutManager(this);
            rV.SetLayoutManager(layoutMng);

            //generating a list of deli hot promotions
            var promotions = new List<DeliPromotionManager>();
            //iterating through every deal
            foreach (Deal d in GetDeliHotList())
            {
                //creating a new instance of a promotion manager for deals
                var man = new DeliManager()
                {
                    deal = d,
                    context = this //passing the context is required for inflating layouts as well as starting new activities
                };
                //sometimes an empty row is returned that needs to be removed
                if (!string.IsNullOrEmpty(d.PromotionTypeDescription) && d.PromotionTypeDescription.ToLower() == "deli hot") promotions.Add(man);
            }

            //check if the deli hot list has no content
            if (promotions.Count == 0)
            {
                var notAvailableTextView = new TextView(this);
                //modifying text size of the "Currently Not Available" text view
                notAvailableTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)(notAvailableTextView.TextSize * 1.7 * LoadedData.ScaleAdjustmentRatio / Application.Context.Resources.DisplayMetrics.Density));
                notAvailableTextView.LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, //layout width (match parent)
                    (int)(Application.Context.Resources.Configuration.ScreenHeightDp / 2 * Application.Context.Resources.DisplayMetrics.Density)  //layout height in pixels (we use this so the content appears half way on the screen)
                );
                notAvailableTextView.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Bottom;
                notAvailableTextView.SetTextColor(Android.Graphics.Color.White);
                notAvailableTextView.Text = "Currently Not Available";

                //add empty view to list
                content.FindViewById<LinearLayout>(Resource.Id.contentBody).AddView(notAvailableTextView);
            }

            //creating the deli hot list adapter
            var promoAdapter = new DeliHotAdapter(promotions);
            //attaches the adapter to the recycler view
            rV.SetAdapter(promoAdapter);
            //so we can get all of the elements into the correct form
            rV.Invalidate();

            //finally we attach the recycler view to the content body
            content.FindViewById<LinearLayout>(Resource.Id.contentBody).AddView(rV);

            //sets the deli hot text view as the active text
            content.FindViewById<TextView>(Resource.Id.deliCouponsTV).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.deliColdTV).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.deliHotTV).SetTextColor(LoadedData.DealsCouponsActiveColor);

            //determines if we should show or hide the navigation bar
            if (!LoadedData.HasMoon("cold") || !LoadedData.HasMoon("deli coupons")) content.FindViewById(Resource.Id.navigationBar).Visibility = ViewStates.Gone;

            //sets the title of the page according to what content page is selected (dynamic header title type is set)
            Title = "Deli Hot";
        }

        //generates the deli cold promotion list content
        protected virtual void GenerateDeliColdContent(ref LinearLayout content)
        {
            var rV = new RecyclerView(this)
            {
                LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, //layout width (match parent)
                    ViewGroup.LayoutParams.WrapContent  //layout height (auto size based on content),
                )
            };
            var layoutMng = new LinearLayoutManager(this);
            rV.SetLayoutManager(layoutMng);

            var promotions = new List<DeliPromotionManager>();
            // Cold deals come from the same deal list as hot ones. Only the "deli cold" type check
            // below keeps them apart.
            foreach (Deal d in GetDeliHotList())
            {
                //creating a new instance of a promotion manager for deals
                var man = new DeliManager()
                {
                    deal = d,
                    context = this //passing the context is required for inflating layouts as well as starting new activities
                };
                // Rows with a null or empty type are dropped, and the type match ignores case.
                if (!string.IsNullOrEmpty(d.PromotionTypeDescription) && d.PromotionTypeDescription.ToLower() == "deli cold") promotions.Add(man);
            }

            //check if the deli cold list has no content
            if (promotions.Count == 0)
            {
                var notAvailableTextView = new TextView(this);
                //modifying text size of the "Currently Not Available" text view
                notAvailableTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)(notAvailableTextView.TextSize * 1.7 * LoadedData.ScaleAdjustmentRatio / Application.Context.Resources.DisplayMetrics.Density));
                notAvailableTextView.LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, //layout width (match parent)
                    (int)(Application.Context.Resources.Configuration.ScreenHeightDp / 2 * Application.Context.Resources.DisplayMetrics.Density)  //layout height in pixels (we use this so the content appears half way on the screen)
                );
                notAvailableTextView.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Bottom;
                notAvailableTextView.SetTextColor(Android.Graphics.Color.White);
                notAvailableTextView.Text = "Currently Not Available";

                //add empty view to list
                content.FindViewById<LinearLayout>(Resource.Id.contentBody).AddView(notAvailableTextView);
            }

            var promoAdapter = new DeliHotAdapter(promotions);
            rV.SetAdapter(promoAdapter);
            rV.Invalidate();

            content.FindViewById<LinearLayout>(Resource.Id.contentBody).AddView(rV);

            //sets the deli cold nav bar text view as the active text
            content.FindViewById<TextView>(Resource.Id.deliCouponsTV).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.deliColdTV).SetTextColor(LoadedData.DealsCouponsActiveColor);
            content.FindViewById<TextView>(Resource.Id.deliHotTV).SetTextColor(LoadedData.DealsCouponsInactiveColor);

            //determines if we should show or hide the navigation bar
            if (!LoadedData.HasMoon("hot") || !LoadedData.HasMoon("deli coupons")) content.FindViewById(Resource.Id.navigationBar).Visibility = ViewStates.Gone;

            Title = "Deli Cold";
        }

        //generates the deli coupons list content
        protected virtual void GenerateDeliCouponsContent(ref LinearLayout content)
        {            
            var rV = new RecyclerView(this)
            {
                LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, //layout width (match parent)
                    ViewGroup.LayoutParams.MatchParent  //layout height (match parent)
                )
            };
            var layoutMng = new LinearLayoutManager(this);
            rV.SetLayoutManager(layoutMng);

            var promotions = new List<DeliPromotionManager>();
            foreach (Coupon c in GetCouponsList())
            {
                // Only coupons that are usable right now are listed. The reason a coupon is
                // unusable is discarded here.
                if (StaticUtilities.IsCouponUsable(c, out _) && !string.IsNullOrEmpty(c.PromotionTypeDescription) && c.PromotionTypeDescription.ToLower() == "deli coupon")
                {
                    //creating a new instance of a promotion manager for coupons
                    var man = new DeliCouponManager
                    {
                        coupon = c,
                        context = this //passing the context is required for inflating layouts as well as starting new activities
                    };
                    promotions.Add(man);
                }
            }

            //check if the list has no content
            if (promotions.Count == 0)
            {
                var notAvailableTextView = new TextView(this);
                //modifying text size of the "Currently Not Available" text view
                notAvailableTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)(notAvailableTextView.TextSize * 1.7 * LoadedData.ScaleAdjustmentRatio / Application.Context.Resources.DisplayMetrics.Density));
                notAvailableTextView.LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, //layout width (match parent)
                    (int)(Application.Context.Resources.Configuration.ScreenHeightDp / 2 * Application.Context.Resources.DisplayMetrics.Density)  //layout height in pixels (we use this so the content appears half way on the screen)
                );
                notAvailableTextView.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Bottom;
                notAvailableTextView.SetTextColor(Android.Graphics.Color.White);
                notAvailableTextView.Text = "Currently Not Available";

                //add empty view to list
                content.FindViewById<LinearLayout>(Resource.Id.contentBody).AddView(notAvailableTextView);
            }

            var promoAdapter = new DeliCouponAdapter(promotions);
            rV.SetAdapter(promoAdapter);
            rV.Invalidate();

            content.FindViewById<LinearLayout>(Resource.Id.contentBody).AddView(rV);

            //sets the deli coupons nav bar text view as the active text
            content.FindViewById<TextView>(Resource.Id.deliCouponsTV).SetTextColor(LoadedData.DealsCouponsActiveColor);
            content.FindViewById<TextView>(Resource.Id.deliColdTV).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.deliHotTV).SetTextColor(LoadedData.DealsCouponsInactiveColor);

            //determines if we should show or hide the navigation bar
            if (!LoadedData.HasMoon("hot") || !LoadedData.HasMoon("cold")) content.FindViewById(Resource.Id.navigationBar).Visibility = ViewStates.Gone;

            Title = "Deli Coupons";
        }

        //gets the deli hot list
        protected virtual List<Deal> GetDeliHotList()
        {
            return LoadedData.deals;
        }

        //gets the list of coupons
        protected virtual List<Coupon> GetCouponsList()
        {
            return LoadedData.coupons;
        }
        #endregion

        #region ACTIVITY_NAVIGATION

        //each navigate method will replace page content with the selected body

        //navigates to deli hot
        void GotoDeliHot(object sender, EventArgs e) => SetLayout("hot");

        //navigates to deli cold
        void GotoDeliCold(object sender, EventArgs e) => SetLayout("cold");

        //navigates to deli coupons
        void GotoDeliCoupons(object sender, EventArgs e) => SetLayout("deli coupons");

        #endregion

        #region GENERATION_CLASSES

        /// <summary>
        /// Pairs one promotion with the activity used to inflate its views and show its dialogs.
        /// Subclasses build the row view and the details dialog.
        /// </summary>
        public abstract class DeliPromotionManager
        {
            public Promotion promotion { get; set; }        //this is the promotion
            public Android.App.Activity context { get; set; }       //this is the activity we pass around so we can call LayoutInflate among other things
            protected View detailsLayout { get; set; }  //this is the main layout of the dialog
            protected Dialog detailsDialog;             //this is the main dialog for the selected promotion

            public View promotionView { get; protected set; } //this is the actual promotion view itself that we pass out to the adapter

            public abstract View GetEmptyView();
            public abstract void GeneratePromotionView();
            public abstract void FillPromotionView(ref View view);

            //displays the dialog when you click the promotion item in the list
            public virtual void ShowDetailsDialog (object sender, EventArgs e)
            {
                //get device specific identifier
                if (DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out var deviceId))
                {
                    var interaction = new PromotionInteraction
                    {
                        account_id = StaticUtilities.StaticAccountIdInt,
                        device_id = Convert.ToInt32(deviceId),
                        promotion_id = promotion.PromoId,
                        interaction_date = DateTime.Now
                    };
                    //register promotion as viewed
                    SharedClient.ViewPromotion(interaction);
                }
            }

            //lets the dismiss action define exactly what needs to happen when dismissing the dialog
            //this is useful for when only particular pieces of the promotion that were created need to be disposed of to save memory.
            //ex. we don't need/want to dispose of controls that we wired up when our actions are created in the GeneratePromotionView() method
            public virtual void DismissDetailsDialog (object sender, EventArgs e)
            {
            }
        }

        public class DeliManager : DeliPromotionManager
        {
            /// <summary>
            /// Returns null when the promotion held is not a Deal.
            /// </summary>
            public Deal deal { get => promotion as Deal; set => promotion = value; }
            Dialog redeemedDiag { get; set; }
            View redeemedLayout { get; set; }


            public override View GetEmptyView()
            {
                return context.LayoutInflater.Inflate(Resource.Layout.preview_DELI_HOT, null);
            }

            public override void GeneratePromotionView()
            {
                View view = context.LayoutInflater.Inflate(Resource.Layout.preview_DELI_HOT, null, false);

                FillPromotionView(ref view);

                promotionView = view;
            }

            public override void FillPromotionView(ref View view)
            {
                // An expired deal's negative span is shown as zero, since the custom "dd"/"hh"
                // formats would drop its sign. They zero-pad, so 3 days 5 hours shows "03 DAYS 05
                // HOURS".
                TimeSpan span = deal.EndDateTime - DateTime.Now;
                if (span < TimeSpan.Zero) span = TimeSpan.Zero;
                view.FindViewById<TextView>(Resource.Id.deliHotTitle).Text = deal.PromoTitle;
                view.FindViewById<TextView>(Resource.Id.deliHotSubtitle).Text = deal.PromotionTypeDescription ?? string.Empty;
                view.FindViewById<TextView>(Resource.Id.deliExpireCTA).Text = $"EXPIRES IN {span.ToString("dd")} DAYS {span.ToString("hh")} HOURS";
                try
                {
                    // An image failure is ignored so the row still shows its text.
                    view.FindViewById<ImageView>(Resource.Id.deliHotImage).ApplyWebImage(deal.ImageFileName);
                }
                catch { }
                // Adds another handler each time this runs on the same view.
                view.Click += ShowDetailsDialog;
            }

            public override void ShowDetailsDialog(object sender, EventArgs e)
            {
                // The view is recorded before the dialog is built, so it counts even if building
                // the dialog fails.
                base.ShowDetailsDialog(sender, e);
                var dialogBuilder = new AlertDialog.Builder(context);
                detailsLayout = context.LayoutInflater.Inflate(Resource.Layout.preview_DELI_WARNING, null, false);
                detailsLayout.FindViewById<TextView>(Resource.Id.deliWarningTitle).Text = deal.PromoTitle;
                detailsLayout.FindViewById<TextView>(Resource.Id.deliWarningSubtitle).Text = "DELI DEAL";
                StringBuilder builder = new StringBuilder();
                if (!string.IsNullOrEmpty(deal.SubTitle)) builder.AppendLine(deal.SubTitle).AppendLine();
                // 12-hour clock with AM/PM.
                builder.AppendLine("EXPIRES " + deal.EndDateTime.ToString("MM/dd/yyyy hh:mm tt")).AppendLine();
                if (!string.IsNullOrEmpty(deal.PromoTerms)) builder.AppendLine(deal.PromoTerms).AppendLine();
                builder.Append("SEE CASHIER FOR DETAILS.");
                detailsLayout.FindViewById<TextView>(Resource.Id.deliWarningMessage).Text = builder.ToString();
                try
                {
                    detailsLayout.FindViewById<ImageView>(Resource.Id.deliWarningImage).ApplyWebImage(deal.ImageFileName);
                }
                catch { }

                dialogBuilder.SetView(detailsLayout.AdjustForScreen());
                detailsDialog = dialogBuilder.Create();
                detailsDialog.Show();
            }

            public override void DismissDetailsDialog(object sender, EventArgs e)
            {
                // detailsDialog is set only once ShowDetailsDialog has run, so calling this before
                // that throws.
                detailsDialog.Dismiss();
            }

            public void DismissRedeemedDialog(object sender, EventArgs e)
            {
                // Unsubscribed before dismissing so the button does not keep this manager
                // referenced.
                redeemedLayout.FindViewById<Button>(Resource.Id.cancelBtn).Click -= DismissRedeemedDialog;
                redeemedDiag.Dismiss();
            }
        }

        /// <summary>
        /// A coupon row whose details dialog can start a timed use of the coupon.
        /// </summary>
        public class DeliCouponManager : DeliPromotionManager
        {
            public Coupon coupon { get => promotion as Coupon; set => promotion = value; }
            Dialog warningDiag;
            View warningLayout;

            public override View GetEmptyView()
            {
                return context.LayoutInflater.Inflate(Resource.Layout.preview_DELI_COUPON, null);
            }

            public override void GeneratePromotionView()
            {
                View view = context.LayoutInflater.Inflate(Resource.Layout.preview_DELI_COUPON, null);

                FillPromotionView(ref view);

                promotionView = view;
            }

            public override void FillPromotionView(ref View view)
            {
                TimeSpan span = coupon.EndDateTime - DateTime.Now;
                if (span < TimeSpan.Zero) span = TimeSpan.Zero;
                view.FindViewById<TextView>(Resource.Id.deliCouponTitle).Text = coupon.PromoTitle;
                view.FindViewById<TextView>(Resource.Id.deliCouponSubtitle).Text = coupon.PromoTerms;
                view.FindViewById<TextView>(Resource.Id.deliCouponExpireCTA).Text = $"EXPIRES IN {span.ToString("dd")} DAYS {span.ToString("hh")} HOURS";
                try
                {
                    view.FindViewById<ImageView>(Resource.Id.deliCouponImage).ApplyWebImage(coupon.ImageFileName);
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached) Console.WriteLine(ex);
                }

                view.Click += ShowDetailsDialog;
            }

            public override void ShowDetailsDialog(object sender, EventArgs e)
            {
                base.ShowDetailsDialog(sender, e);
                var dialogBuilder = new AlertDialog.Builder(context);
                detailsLayout = context.LayoutInflater.Inflate(Resource.Layout.preview_DELI_WARNING_COUPON, null, false);
                detailsLayout.FindViewById<TextView>(Resource.Id.deliCouponWarningTitle).Text = coupon.PromoTitle;
                detailsLayout.FindViewById<TextView>(Resource.Id.deliCouponWarningSubtitle).Text = "IN-STORE COUPON";
                StringBuilder builder = new StringBuilder();
                if (!string.IsNullOrEmpty(coupon.SubTitle)) builder.AppendLine(coupon.SubTitle).AppendLine();
                if (!string.IsNullOrEmpty(coupon.UseLimitDescription)) builder.AppendLine(coupon.UseLimitDescription).AppendLine();
                builder.AppendLine("EXPIRES " + coupon.EndDateTime.ToString("MM/dd/yyyy hh:mm tt")).AppendLine();
                if (!string.IsNullOrEmpty(coupon.PromoTerms)) builder.AppendLine(coupon.PromoTerms).AppendLine();
                builder.Append("SEE CASHIER FOR DETAILS.");
                detailsLayout.FindViewById<TextView>(Resource.Id.deliCouponWarningMessage).Text = builder.ToString();
                try
                {
                    detailsLayout.FindViewById<ImageView>(Resource.Id.deliCouponWarningImage).ApplyWebImage(coupon.ImageFileName);
                }
                catch { }
                // Wired before the usable check. A disabled button raises no click, so the handler
                // is harmless when the coupon is unusable.
                detailsLayout.FindViewById<Button>(Resource.Id.useCouponNowBtn).Click += ShowUseCouponDialog;

                //before it's actually used, we want to check if it's usable first
                if (!StaticUtilities.IsCouponUsable(coupon, out string configMessage))
                {
                    //disable the 'use now' button
                    detailsLayout.FindViewById<PatronButton>(Resource.Id.useCouponNowBtn).SetEnabled(false);
                    TextView unavail = detailsLayout.FindViewById<TextView>(Resource.Id.couponUnavailMessageTV);
                    unavail.Visibility = ViewStates.Visible;
                    // Shows the reason returned by the same check used to list the coupon.
                    unavail.Text = configMessage;
                }

                dialogBuilder.SetView(detailsLayout.AdjustForScreen());
                detailsDialog = dialogBuilder.Create();
                detailsDialog.Show();
            }

            public void ShowUseCouponDialog(object sender, EventArgs e)
            {
                var dialogBuilder = new AlertDialog.Builder(context);
                warningLayout = context.LayoutInflater.Inflate(Resource.Layout.use_now_warning, null, false);
                // TimeoutMinutes is shown as given. For 15 the text reads "only have 15 minutes".
                warningLayout.FindViewById<TextView>(Resource.Id.WarningTV).Text = $"You will only have {coupon.TimeoutMinutes} minutes to present coupon to the cashier.\n\nOnce you select 'Use Now' the timer will start.\n\nAre you sure you want to use this coupon now?";
                warningLayout.FindViewById<Button>(Resource.Id.cancelBtn).Click += CloseWarningDialog;
                // A fresh layout gets new handlers each time the warning opens. Only the cancel
                // handler is removed later.
                warningLayout.FindViewById<Button>(Resource.Id.useNowBtn).Click += OpenUsingCouponPage;
                dialogBuilder.SetView(warningLayout.AdjustForScreen());
                warningDiag = dialogBuilder.Create();
                warningDiag.Show();
            }

            public void CloseWarningDialog(object sender, EventArgs e)
            {
                warningLayout.FindViewById<Button>(Resource.Id.cancelBtn).Click -= CloseWarningDialog;
                warningDiag.Dismiss();
            }

            void OpenUsingCouponPage(object sender, EventArgs e)
            {
                //check if the coupon can be used again just before using coupon
                if (StaticUtilities.IsCouponUsable(coupon, out string configMessage))
                {
                    using (var nextScreen = new Intent(context, typeof(UsingCouponActivity)))
                    {
                        // Starts the coupon screen with the new-task flag.
                        nextScreen.AddFlags(ActivityFlags.NewTask);
                        Bundle b = new Bundle();
                        // The coupon travels as JSON under the "coupon" key. The receiving screen
                        // must deserialize the same model.
                        b.PutString("coupon", Newtonsoft.Json.JsonConvert.SerializeObject(coupon));
                        nextScreen.PutExtras(b);
                        context.StartActivity(nextScreen);
                    }
                }
                else Toast.MakeText(context.ApplicationContext, configMessage, ToastLength.Long).Show();

                // Both dialogs close whether or not the coupon was opened. Otherwise the warning
                // is left on screen when only the toast is shown.
                detailsDialog.Dismiss();
                warningDiag.Dismiss();
            }
        }
        #endregion
    }
}
