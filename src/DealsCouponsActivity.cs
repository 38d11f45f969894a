/*
 * Shows one of three tabbed lists (daily deals, coupons and in-store promos) built from the deal
 * and coupon lists that DataLoader fills. GetDataForActivity loads both lists at once.
 * LoadActivityContent then builds the tab named by the static initialBody, and each tab tap
 * rebuilds the whole screen through SetLayout. Each generator filters its list by
 * PromotionTypeDescription, wraps every match in a PromotionManager subclass and hands the
 * managers to an adapter. A manager fills its row view and opens a details dialog on tap. For
 * coupons, a warning dialog follows, and then UsingCouponActivity starts with the coupon passed as
 * JSON.
 */
using AndroidX.RecyclerView.Widget;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using TemplateApp.Adapters;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using TemplateApp.Models;
using System;
using System.Diagnostics;
using System.Text;
using TemplateApp.Controls;

namespace TemplateApp
{
    [Activity(Label = "DealsActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DealsCouponsActivity : NeedsInternetActivity
    {
        protected override string PageTitle
        {
            get
            {
                // Compares initialBody case-sensitively, unlike SetLayout, which lowercases it.
                // "Promos" or null therefore gives "Coupons" here, even though SetLayout would
                // show the promos tab for "Promos".
                return initialBody == "promos" ? "In-Store Promos" : "Coupons";
            }
        }

        /// <summary>
        /// Static, so the value is shared by every instance and must be set before the activity
        /// loads its content. It picks the tab on first load ("daily", "coupons" or "promos", in
        /// any case), and RefreshButtonPressed overwrites it.
        /// </summary>
        public static string initialBody;
        /// <summary>
        /// The lowercased key of the tab on screen, updated by every SetLayout call, including
        /// calls for an unknown key.
        /// </summary>
        private string currentBody;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// The coupon and deal loads run concurrently. WhenAll completes only after both finish,
        /// and it rethrows an exception from either load. ConfigureAwait(false) means nothing after
        /// the await is tied to the UI thread.
        /// </summary>
        protected override async Task GetDataForActivity()
        {
            List<Task> taskList = new List<Task>();
            taskList.Add(DataLoader.LoadCoupons());
            taskList.Add(DataLoader.LoadDeals());
            await Task.WhenAll(taskList).ConfigureAwait(false);
        }

        protected override void LoadActivityContent()
        {
            try
            {
                // An exception from building the layout is only written out when a debugger is
                // attached; the user is told by a toast, and the screen can be left without content.
                Initialize();
                // A null initialBody makes ToLower throw inside SetLayout. That exception lands in
                // the catch below, so the user sees the toast.
                SetLayout(initialBody);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    Console.WriteLine(ex);
                Toast.MakeText(ApplicationContext, "Unexpected error occurred.\nPlease try again later.", ToastLength.Long).Show();
            }
        }

        protected override void RefreshButtonPressed(object sender, EventArgs e)
        {
            // Copies the visible tab into the static initialBody before the base refresh. Anything
            // that reads initialBody afterwards then reopens the tab the user was on, not the one
            // the activity started with.
            initialBody = currentBody;
            base.RefreshButtonPressed(sender, e);
        }

        /// <summary>
        /// Empty hook run just before the first SetLayout. It is inside the try, so an exception
        /// here also ends in the error toast and leaves no layout set.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        public override void OnBackPressed()
        {
            // Clears the shared sub-menu flag before the base back handling closes the activity.
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Returning true marks the Up press as handled, so the base class never sees it.
                // The sub-menu flag is cleared here just as it is on Back.
                Finish();
                StaticUtilities.InSubMenu = false;
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Rebuilds the entire screen for one tab. It inflates a fresh layout, lets one generator
        /// fill it, wires the three tab labels to switch tabs, then installs it as the content
        /// view. A key that matches no case still installs the bare layout, but no generator runs,
        /// so no list is added, the labels keep their inflated colours and Title is not changed.
        /// </summary>
        protected void SetLayout(string newBody)
        {
            newBody = newBody.ToLower();
            LinearLayout content = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.deals_coupons, null, false);

            switch (newBody)
            {
                case "daily":
                    GenerateDealsContent(ref content);
                    break;
                case "coupons":
                    GenerateCouponsContent(ref content);
                    break;
                case "promos":
                    GeneratePromosContent(ref content);
                    break;
            }

            // The handlers go on the newly inflated labels, so each rebuild wires its own views
            // once.
            content.FindViewById<TextView>(Resource.Id.deals).Click += GotoDeals;
            content.FindViewById<TextView>(Resource.Id.coupons).Click += GotoCoupons;
            content.FindViewById<TextView>(Resource.Id.promos).Click += GotoPromos;
            content.FindViewById(Resource.Id.leftIndicator).SetBackgroundColor(LoadedData.PrimaryColor);

            SetContentView(content);
            // Set only after SetContentView, so a failure while building leaves currentBody on the
            // previous tab.
            currentBody = newBody;
            // Runs on every tab switch as well as on first load, because the content view is
            // replaced each time.
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, RefreshButtonPressed);

            content.Dispose();
            GC.Collect();
        }

        /// <summary>
        /// Builds the "daily" tab from the deals whose description is "promos daily deal". When
        /// none match, it adds a "Currently Not Available" placeholder above the empty list, then
        /// colours the Daily label as active and the other two as inactive.
        /// </summary>
        protected virtual void GenerateDealsContent(ref LinearLayout content)
        {
            RecyclerView results = new RecyclerView(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
            LinearLayoutManager layoutManager = new LinearLayoutManager(this);
            results.SetLayoutManager(layoutManager);

            List<PromotionManager> promotionManagers = new List<PromotionManager>();

            foreach (Deal deal in GetDealsList())
            {
                // Matching is case-insensitive on the description. A deal with no description is
                // skipped before ToLower, as in the coupon filter.
                if (!string.IsNullOrEmpty(deal.PromotionTypeDescription) && deal.PromotionTypeDescription.ToLower() == "promos daily deal")
                {
                    DealManager manager = new DealManager() { deal = deal, context = this };
                    promotionManagers.Add(manager);
                }
            }

            if (promotionManagers.Count == 0)
            {
                TextView statusView = new TextView(this);
                // TextSize is in pixels. Dividing by density converts it to dip before the 1.7 and
                // ScaleAdjustmentRatio factors apply. For example, 42 px at density 3 with a ratio
                // of 1 gives 42 × 1.7 / 3 = 23.8 dip.
                statusView.SetTextSize(ComplexUnitType.Dip, (float)(statusView.TextSize * 1.7 * LoadedData.ScaleAdjustmentRatio / Application.Context.Resources.DisplayMetrics.Density));
                // The placeholder takes half the screen height, in pixels, with its text at the
                // bottom. For example, a 720dp screen at density 3 gives a height of 1080.
                statusView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(Application.Context.Resources.Configuration.ScreenHeightDp / 2 * Application.Context.Resources.DisplayMetrics.Density));
                // The text sits at the bottom of the half-screen block, so it appears near
                // mid-screen above the list.
                statusView.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                statusView.SetTextColor(Android.Graphics.Color.White);
                statusView.Text = "Currently Not Available";
                content.FindViewById<LinearLayout>(Resource.Id.innerScroll).AddView(statusView);
            }

            // The adapter is built even when the list is empty, so the tab always holds a
            // RecyclerView below any placeholder.
            DealsAdapter adapter = new DealsAdapter(promotionManagers);
            results.SetAdapter(adapter);
            results.Invalidate();
            content.FindViewById<LinearLayout>(Resource.Id.innerScroll).AddView(results);
            content.FindViewById<TextView>(Resource.Id.coupons).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.promos).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.deals).SetTextColor(LoadedData.DealsCouponsActiveColor);
            // The dealsIndicator view stays visible only when LoadedData.HasMoon is true for both
            // "in-store" and "coupons". If either returns false, the indicator is removed from
            // layout.
            if (!LoadedData.HasMoon("in-store") || !LoadedData.HasMoon("coupons"))
            {
                content.FindViewById(Resource.Id.dealsIndicator).Visibility = ViewStates.Gone;
            }
            // Set after the list is built; it overrides whatever title the activity showed before
            // the tab switch.
            Title = "Daily Deals";
        }

        /// <summary>
        /// Builds the coupons tab from coupons described as "promos coupon" (in any case). Coupons
        /// with a CouponTypeXID of 7 are left out. Unlike the two deal tabs, the RecyclerView here
        /// fills its parent's height.
        /// </summary>
        protected virtual void GenerateCouponsContent(ref LinearLayout content)
        {
            RecyclerView results = new RecyclerView(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            LinearLayoutManager layoutManager = new LinearLayoutManager(this);
            results.SetLayoutManager(layoutManager);

            List<PromotionManager> promotionManagers = new List<PromotionManager>();

            foreach (Coupon coupon in GetCouponsList())
            {
                // A null or empty description fails the first test, so ToLower never runs on null.
                if (!string.IsNullOrEmpty(coupon.PromotionTypeDescription) && coupon.PromotionTypeDescription.ToLower() == "promos coupon" && coupon.CouponTypeXID != 7)
                {
                    CouponManager manager = new CouponManager() { coupon = coupon, context = this };
                    promotionManagers.Add(manager);
                }
            }

            // Same placeholder sizing as the daily tab: half the screen height in pixels, with
            // text scaled from the view's default size.
            if (promotionManagers.Count == 0)
            {
                TextView statusView = new TextView(this);
                statusView.SetTextSize(ComplexUnitType.Dip, (float)(statusView.TextSize * 1.7 * LoadedData.ScaleAdjustmentRatio / Application.Context.Resources.DisplayMetrics.Density));
                statusView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(Application.Context.Resources.Configuration.ScreenHeightDp / 2 * Application.Context.Resources.DisplayMetrics.Density));
                statusView.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                statusView.SetTextColor(Android.Graphics.Color.White);
                statusView.Text = "Currently Not Available";
                content.FindViewById<LinearLayout>(Resource.Id.innerScroll).AddView(statusView);
            }

            CouponAdapter adapter = new CouponAdapter(promotionManagers);
            results.SetAdapter(adapter);
            results.Invalidate();
            content.FindViewById<LinearLayout>(Resource.Id.innerScroll).AddView(results);
            content.FindViewById<TextView>(Resource.Id.coupons).SetTextColor(LoadedData.DealsCouponsActiveColor);
            content.FindViewById<TextView>(Resource.Id.deals).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.promos).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            // Here the indicator needs HasMoon to be true for both "daily" and "in-store".
            if (!LoadedData.HasMoon("daily") || !LoadedData.HasMoon("in-store"))
            {
                content.FindViewById(Resource.Id.dealsIndicator).Visibility = ViewStates.Gone;
            }
            Title = "Coupons";
        }

        /// <summary>
        /// Builds the promos tab from the same deal list as the daily tab, keeping deals described
        /// as "promos in-store". A deal therefore appears on at most one of the two deal tabs.
        /// </summary>
        protected virtual void GeneratePromosContent(ref LinearLayout content)
        {
            RecyclerView results = new RecyclerView(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) };
            LinearLayoutManager layoutManager = new LinearLayoutManager(this);
            results.SetLayoutManager(layoutManager);

            List<PromotionManager> promotionManagers = new List<PromotionManager>();

            foreach (Deal deal in GetDealsList())
            {
                if (!string.IsNullOrEmpty(deal.PromotionTypeDescription) && deal.PromotionTypeDescription.ToLower() == "promos in-store")
                {
                    DealManager manager = new DealManager() { deal = deal, context = this };
                    promotionManagers.Add(manager);
                }
            }

            if (promotionManagers.Count == 0)
            {
                TextView statusView = new TextView(this);
                statusView.SetTextSize(ComplexUnitType.Dip, (float)(statusView.TextSize * 1.7 * LoadedData.ScaleAdjustmentRatio /  Application.Context.Resources.DisplayMetrics.Density));
                statusView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(Application.Context.Resources.Configuration.ScreenHeightDp / 2 * Application.Context.Resources.DisplayMetrics.Density));
                statusView.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                statusView.SetTextColor(Android.Graphics.Color.White);
                statusView.Text = "Currently Not Available";
                content.FindViewById<LinearLayout>(Resource.Id.innerScroll).AddView(statusView);
            }

            DealsAdapter adapter = new DealsAdapter(promotionManagers);
            results.SetAdapter(adapter);
            results.Invalidate();
            content.FindViewById<LinearLayout>(Resource.Id.innerScroll).AddView(results);
            content.FindViewById<TextView>(Resource.Id.coupons).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            content.FindViewById<TextView>(Resource.Id.promos).SetTextColor(LoadedData.DealsCouponsActiveColor);
            content.FindViewById<TextView>(Resource.Id.deals).SetTextColor(LoadedData.DealsCouponsInactiveColor);
            // Here the indicator needs HasMoon to be true for both "daily" and "coupons".
            if (!LoadedData.HasMoon("daily") || !LoadedData.HasMoon("coupons"))
            {
                content.FindViewById(Resource.Id.dealsIndicator).Visibility = ViewStates.Gone;
            }
            Title = "In-Store Promos";
        }

        /// <summary>
        /// Returns the shared LoadedData list itself; the generators only read from it. Subclasses
        /// can override this to feed the deal tabs another list.
        /// </summary>
        protected virtual List<Deal> GetDealsList()
        {
            return LoadedData.deals;
        }

        /// <summary>
        /// Returns the shared coupon list that the coupons tab filters; it is open to override in
        /// the same way as GetDealsList.
        /// </summary>
        protected virtual List<Coupon> GetCouponsList()
        {
            return LoadedData.coupons;
        }

        /// <summary>
        /// Tab handlers pass lowercase keys, so they always match a SetLayout case and rebuild the
        /// whole screen.
        /// </summary>
        private void GotoDeals(object sender, EventArgs e)
        {
            SetLayout("daily");
        }

        private void GotoCoupons(object sender, EventArgs e)
        {
            SetLayout("coupons");
        }

        private void GotoPromos(object sender, EventArgs e)
        {
            SetLayout("promos");
        }

        /// <summary>
        /// One instance per list item. It holds the promotion and the activity used to inflate
        /// views and dialogs. Subclasses inflate and fill the row view, and override
        /// ShowDetailsDialog to call the base logging first and then build their own dialog.
        /// </summary>
        public abstract class PromotionManager
        {
            public Promotion promotion { get; set; }

            public Android.App.Activity context { get; set; }

            /// <summary>
            /// Holds the most recently shown details dialog, so the dismiss handlers can close it.
            /// It is null until ShowDetailsDialog has run.
            /// </summary>
            protected Android.App.Dialog detailsDialog;

            protected View detailsLayout { get; set; }

            /// <summary>
            /// Set only by GeneratePromotionView, after the freshly inflated row has been filled.
            /// </summary>
            public View promotionView { get; protected set; }

            public abstract View GetEmptyView();

            public abstract void GeneratePromotionView();

            public abstract void FillPromotionView(ref View view);

            /// <summary>
            /// Records a view of this promotion only when a "device_id" value is stored in the
            /// device spec repository; otherwise the tap just goes on to the subclass dialog. The
            /// stored string goes through Convert.ToInt32, which throws on non-numeric text. The
            /// interaction is stamped with local time.
            /// </summary>
            public virtual void ShowDetailsDialog(System.Object sender, EventArgs e)
            {
                string deviceId;

                if (SqliteRepositories.DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out deviceId))
                {
                    SharedClient.ViewPromotion(new PromotionInteraction()
                    {
                        account_id = TemplateApp.Utilities.StaticUtilities.StaticAccountIdInt,
                        device_id = Convert.ToInt32(deviceId),
                        promotion_id = promotion.PromoId,
                        interaction_date = DateTime.Now
                    });
                }
            }

            public virtual void DismissDetailsDialog(object sender, EventArgs e) { }
        }

        public class DealManager : PromotionManager
        {
            /// <summary>
            /// Typed view over the shared promotion field. Setting it stores the deal as the
            /// promotion, and the as-cast returns null if the promotion is not a Deal.
            /// </summary>
            public Deal deal
            {
                get
                {
                    return this.promotion as Deal;
                }
                set
                {
                    this.promotion = value;
                }
            }

            private Android.App.Dialog redeemedDiag { get; set; }

            private View redeemedLayout { get; set; }

            public override View GetEmptyView()
            {
                return context.LayoutInflater.Inflate(Resource.Layout.promo_list_row, null);
            }

            public override void GeneratePromotionView()
            {
                View convertView = context.LayoutInflater.Inflate(Resource.Layout.promo_list_row, null);
                FillPromotionView(ref convertView);
                promotionView = convertView;
            }

            /// <summary>
            /// Fills a promo row, clamping the remaining time at zero so expired deals show a zero
            /// countdown. A non-zero PointCost replaces the subtitle with the point cost. For
            /// example, 500 gives "500 Point Redemption"; otherwise the terms are shown, or an
            /// empty string when they are null.
            /// </summary>
            public override void FillPromotionView(ref View view)
            {
                TimeSpan timeDif = deal.EndDateTime - DateTime.Now;
                if (timeDif < TimeSpan.Zero) timeDif = TimeSpan.Zero;

                view.FindViewById<TextView>(Resource.Id.swipeListRowTitle).Text = deal.PromoTitle;
                if(deal.PointCost != 0)
                    view.FindViewById<TextView>(Resource.Id.swipeListRowSubtitle).Text = deal.PointCost.ToString() + " Point Redemption";
                else
                    view.FindViewById<TextView>(Resource.Id.swipeListRowSubtitle).Text = deal.PromoTerms ?? "";
                // The "dd" and "hh" formats give the days and hours parts of the remaining span,
                // padded to two digits. For example, 3 days 5 hours 40 minutes left shows "EXPIRES
                // IN 03 DAYS 05 HOURS". A deal that has already ended shows 00 DAYS 00 HOURS, as
                // these custom formats print no sign.
                view.FindViewById<TextView>(Resource.Id.expirationTextView).Text = "EXPIRES IN " + timeDif.ToString("dd") + " DAYS " + timeDif.ToString("hh") + " HOURS";
                try
                {
                    // Image loading errors are swallowed, so a bad image name leaves the row
                    // without an image instead of breaking the list.
                    view.FindViewById<ImageView>(Resource.Id.swipImg).ApplyWebImage(deal.ImageFileName);
                }
                catch { }

                // Tapping the row logs the view through the base handler and then opens the deal
                // details dialog.
                view.Click += ShowDetailsDialog;
            }

            /// <summary>
            /// Opens a deal card. Its body joins the optional subtitle, the expiry and the optional
            /// terms, separated by blank lines and ended by the cashier line. The expiry uses a
            /// 12-hour clock with AM/PM. Every call inflates a new card and replaces detailsDialog,
            /// so the dismiss handlers reach only the latest dialog.
            /// </summary>
            public override void ShowDetailsDialog(object sender, EventArgs e)
            {
                base.ShowDetailsDialog(sender, e);
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(context);
                detailsLayout = context.LayoutInflater.Inflate(Resource.Layout.deal_card, null);

                detailsLayout.FindViewById<TextView>(Resource.Id.titleTextView).Text = deal.PromoTitle;
                detailsLayout.FindViewById<TextView>(Resource.Id.expirationTextView).Text = "IN-STORE DEAL";
                StringBuilder message = new StringBuilder();
                if (!string.IsNullOrEmpty(deal.SubTitle))
                {
                    message.AppendLine(deal.SubTitle).AppendLine();
                }
                message.AppendLine("EXPIRES " + deal.EndDateTime.ToString("MM/dd/yyyy hh:mm tt")).AppendLine();
                if (!string.IsNullOrEmpty(deal.PromoTerms))
                {
                    message.AppendLine(deal.PromoTerms).AppendLine();
                }
                message.Append("SEE CASHIER FOR DETAILS.");
                detailsLayout.FindViewById<TextView>(Resource.Id.descriptionTextView).Text = message.ToString();
                try
                {
                    detailsLayout.FindViewById<ImageView>(Resource.Id.imgView).ApplyWebImage(deal.ImageFileName);
                }
                catch { }
                builder.SetView(ExtensionMethods.AdjustForScreen(detailsLayout));
                detailsDialog = builder.Create();
                detailsDialog.Show();
            }

            public override void DismissDetailsDialog(object sender, EventArgs e)
            {
                // Assumes ShowDetailsDialog has already run; before that, detailsDialog is null.
                detailsDialog.Dismiss();
            }

            public void DismissRedeemedDialog(object sender, EventArgs e)
            {
                redeemedLayout.FindViewById<Button>(Resource.Id.acceptButton).Click -= DismissRedeemedDialog;
                redeemedDiag.Dismiss();
            }
        }

        public class CouponManager : PromotionManager
        {
            /// <summary>
            /// Same pattern as DealManager.deal, but for coupons; the getter returns null when the
            /// promotion is not a Coupon.
            /// </summary>
            public Coupon coupon
            {
                get
                {
                    return this.promotion as Coupon;
                }
                set
                {
                    this.promotion = value;
                }
            }

            /// <summary>
            /// The warning dialog and its layout are replaced on each ShowUseCouponDialog call.
            /// CloseWarningDialog and OpenUsingCouponPage act on the latest pair.
            /// </summary>
            private Android.App.Dialog warningDiag;

            private View warningLayout;

            public override View GetEmptyView()
            {
                return context.LayoutInflater.Inflate(Resource.Layout.coupon_list_row, null);
            }

            public override void GeneratePromotionView()
            {
                View convertView = context.LayoutInflater.Inflate(Resource.Layout.coupon_list_row, null);
                FillPromotionView(ref convertView);
                promotionView = convertView;
            }

            /// <summary>
            /// Gives coupon rows the same clamped countdown text as deal rows. The subtitle shows
            /// PromoTerms directly, with no fallback when it is null. An image failure is logged
            /// only when a debugger is attached.
            /// </summary>
            public override void FillPromotionView(ref View view)
            {
                TimeSpan timeDif = coupon.EndDateTime - DateTime.Now;
                if (timeDif < TimeSpan.Zero) timeDif = TimeSpan.Zero;

                view.FindViewById<TextView>(Resource.Id.couponTitle).Text = coupon.PromoTitle;
                view.FindViewById<TextView>(Resource.Id.couponSubTitle).Text = coupon.PromoTerms;
                view.FindViewById<TextView>(Resource.Id.expirationTextView).Text = "EXPIRES IN " + timeDif.ToString("dd") + " DAYS " + timeDif.ToString("hh") + " HOURS";
                try
                {
                    view.FindViewById<ImageView>(Resource.Id.rowImage).ApplyWebImage(coupon.ImageFileName);
                }
                catch (Exception e)
                {
                    if (Debugger.IsAttached)
                        Console.WriteLine(e);
                }

                view.Click += ShowDetailsDialog;
            }

            /// <summary>
            /// Builds the coupon card with an optional use-limit line added to the deal-style
            /// message. It wires the use button to the warning dialog. If IsCouponUsable refuses
            /// the coupon, the button is disabled and the returned error text is shown in the
            /// card's error box.
            /// </summary>
            public override void ShowDetailsDialog(object sender, EventArgs e)
            {
                base.ShowDetailsDialog(sender, e);
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(context);
                detailsLayout = context.LayoutInflater.Inflate(Resource.Layout.coupon_card, null);

                detailsLayout.FindViewById<TextView>(Resource.Id.couponTitle).Text = coupon.PromoTitle;
                detailsLayout.FindViewById<TextView>(Resource.Id.expirationTextView).Text = "IN-STORE COUPON";
                StringBuilder message = new StringBuilder();
                if (!string.IsNullOrEmpty(coupon.SubTitle))
                {
                    message.AppendLine(coupon.SubTitle).AppendLine();
                }
                if (!string.IsNullOrEmpty(coupon.UseLimitDescription))
                {
                    message.AppendLine(coupon.UseLimitDescription).AppendLine();
                }
                message.AppendLine("EXPIRES " + coupon.EndDateTime.ToString("MM/dd/yyyy hh:mm tt")).AppendLine();
                if (!string.IsNullOrEmpty(coupon.PromoTerms))
                {
                    message.AppendLine(coupon.PromoTerms).AppendLine();
                }
                message.Append("SEE CASHIER FOR DETAILS.");
                detailsLayout.FindViewById<TextView>(Resource.Id.terms).Text = message.ToString();
                try
                {
                    detailsLayout.FindViewById<ImageView>(Resource.Id.couponImage).ApplyWebImage(coupon.ImageFileName);
                }
                catch { }
                detailsLayout.FindViewById<Button>(Resource.Id.useCouponButton).Click += ShowUseCouponDialog;

                string errorMessage;
                if (!TemplateApp.Utilities.StaticUtilities.IsCouponUsable(coupon, out errorMessage))
                {
                    // The same view found as a Button above is cast here to PatronButton, so the
                    // layout's useCouponButton must be a PatronButton.
                    detailsLayout.FindViewById<PatronButton>(Resource.Id.useCouponButton).SetEnabled(false);
                    TextView errorBox = detailsLayout.FindViewById<TextView>(Resource.Id.errorMessage);
                    errorBox.Visibility = ViewStates.Visible;
                    errorBox.Text = errorMessage;
                }

                builder.SetView(ExtensionMethods.AdjustForScreen(detailsLayout));
                detailsDialog = builder.Create();
                detailsDialog.Show();
            }

            /// <summary>
            /// Asks the user to confirm before the coupon's TimeoutMinutes countdown starts. The
            /// accept button only closes this warning, while the confirm button goes on to
            /// OpenUsingCouponPage. The details dialog stays open underneath.
            /// </summary>
            public void ShowUseCouponDialog(object sender, EventArgs e)
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(context);
                warningLayout = context.LayoutInflater.Inflate(Resource.Layout.coupon_warning_popup, null);
                warningLayout.FindViewById<TextView>(Resource.Id.descriptionTextView).Text = $"You will only have {coupon.TimeoutMinutes} minutes to present coupon to the cashier.\n\nOnce you select 'Use Now' the timer will start.\n\nAre you sure you want to use this coupon now?";
                warningLayout.FindViewById<Button>(Resource.Id.acceptButton).Click += CloseWarningDialog;
                warningLayout.FindViewById<Button>(Resource.Id.confirmButton).Click += OpenUsingCouponPage;
                builder.SetView(ExtensionMethods.AdjustForScreen(warningLayout));
                warningDiag = builder.Create();
                warningDiag.Show();
            }

            public void CloseWarningDialog(object sender, EventArgs e)
            {
                // Detaches the handler from the current warning layout before dismissing its
                // dialog.
                warningLayout.FindViewById<Button>(Resource.Id.acceptButton).Click -= CloseWarningDialog;
                warningDiag.Dismiss();
            }

            /// <summary>
            /// Checks IsCouponUsable again at confirm time instead of relying on the check made
            /// when the card opened. If the coupon is still usable, it starts UsingCouponActivity
            /// with the coupon serialized to JSON under the "coupon" key; otherwise the error
            /// appears as a toast.
            /// </summary>
            private void OpenUsingCouponPage(object sender, EventArgs e)
            {
                var errorMessage = "";
                if (TemplateApp.Utilities.StaticUtilities.IsCouponUsable(coupon, out errorMessage))
                {
                    using (var intent = new Intent(context, typeof(UsingCouponActivity)))
                    {
                        // NewTask lets the start go through the stored context.
                        intent.AddFlags(ActivityFlags.NewTask);
                        Bundle extras = new Bundle();
                        extras.PutString("coupon", JsonConvert.SerializeObject(coupon));
                        intent.PutExtras(extras);
                        context.StartActivity(intent);
                    }
                }
                else
                {
                    Toast.MakeText(this.context.ApplicationContext, errorMessage, ToastLength.Long).Show();
                }

                // Both dialogs close whether or not the coupon page opened, the details dialog
                // first and then the warning above it. Both must therefore have been shown before
                // this handler runs.
                detailsDialog.Dismiss();
                warningDiag.Dismiss();
            }
        }
    }
}
