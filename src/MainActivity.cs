/*
 * Runs the app's launcher and home screen. GetDataForActivity loads the menu, config and location
 * settings, reads the saved sign-in state, and registers this device for push and install messages
 * once. LoadActivityContent then builds the planet menus, the announcement banner and the left
 * drawer, may open a first sub-screen or a version prompt, and reports a launch event. State is
 * shared through the static LoadedData and StaticUtilities classes and the DeviceSpecRepository
 * key-value store. OnCreate must store the bundle before base.OnCreate, because
 * LoadActivityContent reads it later.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.DrawerLayout.Widget;
using Firebase.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using TemplateApp.Adapters;
using TemplateApp.Controls;
using TemplateApp.Activities;
using TemplateApp.Models;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;

namespace TemplateApp
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : NeedsInternetActivity, Android.Gms.Tasks.IOnSuccessListener, ViewTreeObserver.IOnScrollChangedListener
    {
        /// <summary>
        /// Kept from OnCreate so LoadActivityContent can pass the same bundle to
        /// Xamarin.Essentials.Platform.Init.
        /// </summary>
        Bundle savedInstanceState;

        DrawerLayout leftDrawerLayout;
        RelativeLayout leftDrawerRelativeLayout;
        ListView LeftDrawerListView;
        List<string> leftDrawerItems;
        /// <summary>
        /// The planet views currently in the button layout. AddPlanetsToLayout disposes and
        /// replaces them, and the scroll handlers walk them to clear highlights.
        /// </summary>
        List<PlanetMenu> planetMenus;

        /// <summary>
        /// Internal static so other code can post to the same channel that LoadActivityContent
        /// creates through StaticUtilities.CreateNotificationChannel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        /// <summary>
        /// Static, so the version prompt shows at most once per process, even if this activity is
        /// created again.
        /// </summary>
        static bool hasShownVersionPopup = false;

        protected override int LoadingLayoutResource => Resource.Layout.splash_screen_load;

        protected override string PageTitle => "Home";

        /// <summary>
        /// Errors anywhere are caught and logged only when a debugger is attached. A failing step
        /// therefore skips every later step in the method, and the app keeps going with whatever
        /// was already loaded.
        /// </summary>
        protected override async Task GetDataForActivity()
        {
            try
            {
                List<Task> loaders = new List<Task>
                {
                    DataLoader.LoadPlanetMenuSettings(),
                    DataLoader.LoadConfigAttributes(),
                    DataLoader.LoadLocationsAndMultipleLocationsValue()
                };

                // With ConfigureAwait(false), the rest of this method may run on a thread-pool
                // thread instead of the UI thread.
                await Task.WhenAll(loaders).ConfigureAwait(false);

                foreach(Task loader in loaders)
                {
                    // Every task is already complete after WhenAll, so disposing it here cannot
                    // cut off a running load.
                    loader?.Dispose();
                }

                DataLoader.LoadScreenSizeData();

                DataLoader.LoadNewMessages();

                // UserSignedIn changes only when the key exists, and only the exact string "TRUE"
                // counts as signed in. If the key is missing, the earlier static value stays.
                if (DeviceSpecRepository.TryGetDeviceSpecValue("UserLoggedIn", out string userLoginStatus))
                {
                    StaticUtilities.UserSignedIn = userLoginStatus == "TRUE";
                }

                //Get FCM token
                string deviceUniqueIdentifier = "";
                string firebaseToken = "";

                try
                {
                    // If reading the Android ID throws, the hardware serial is used as the device
                    // identifier instead.
                    deviceUniqueIdentifier = Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId);
                }
                catch
                {
                    deviceUniqueIdentifier = Android.OS.Build.Serial;
                }

                DeviceSpec fcmToken = DeviceSpecRepository.ReadDeviceSpecByKeyName("fcm_token");

                // A non-empty stored token is reused, so Firebase is asked only when none was
                // saved yet. Saving happens in OnSuccess.
                if(fcmToken != null && fcmToken.KeyValue != "")
                {
                    firebaseToken = fcmToken.KeyValue;
                }
                else
                {
                    firebaseToken = (string)await FirebaseMessaging.Instance.GetToken();
                    // Asks for the token a second time with this activity as listener. OnSuccess
                    // then stores it under "fcm_token" and pushes it to the server when a device
                    // id exists.
                    await FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
                }

                //Try block intended to prevent issues with repeated devices
                try
                {

                    // Registration runs only while no "device_id" is stored. If the call throws,
                    // the inner catch swallows it and no id is saved, so the next launch tries
                    // again.
                    if (!DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out string deviceId))
                    {
                        int newDeviceId = await SharedClient.RegisterDevice(firebaseToken, deviceUniqueIdentifier)
                            .ConfigureAwait(false);

                        DeviceSpecRepository.UpSertDeviceSpec("device_id", newDeviceId.ToString());
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached)
                    {
                        Console.WriteLine(ex);
                    }
                }

                // The flag is written only after the call returns. If RegisterForInstallMessages
                // throws, the outer catch skips the write and a later launch retries.
                if (!DeviceSpecRepository.TryGetDeviceSpecValue("RegisteredForInstallMessages", out string _))
                {
                    await SharedClient.RegisterForInstallMessages()
                        .ConfigureAwait(false);

                    DeviceSpecRepository.UpSertDeviceSpec("RegisteredForInstallMessages", "TRUE");
                }
            }
            catch (Exception exception)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        protected override void LoadActivityContent()
        {
            AutoRefresh.Start();

            // Runs again here with the bundle saved in OnCreate.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.activity_main);

            // Simple-background mode shows the plain background view and colours the header and
            // under-banner strips from the loaded settings.
            if (LoadedData.SimpleBackground)
            {
                FindViewById(Resource.Id.simple_background).Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.header_color).SetBackgroundColor(LoadedData.SimpleBackgroundHeaderColor);
                FindViewById(Resource.Id.under_banner_color).SetBackgroundColor(LoadedData.SimpleBackgroundPrimaryColor);
            }

            // Runs before the drawer is built and before the FirstLayout check, which also read
            // LoadedData.PlanetMenuSettings.
            AddPlanetsToLayout(FindViewById<LinearLayout>(Resource.Id.button_layout));     

            StaticUtilities.InSubMenu = false;
             // Passes the hamburger handler so the shared home setup can open this activity's
             // drawer.
             StaticUtilities.SetUpHomeActivity(this, HamburgerButtonClickedButton);

            StaticUtilities.MainActivityContext = this;

            if(Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    var intentValue = Intent.Extras.GetString(key);
                }
            }

            StaticUtilities.IsPlayServicesAvailable(this);

            // Create the Notification Channel
            StaticUtilities.CreateNotificationChannel(this, CHANNEL_ID);

            FindViewById<View>(Resource.Id.poweredByPatronPoints).Click += OpenPatronPointsWebsite;

            // Registers this activity as the scroll listener, so OnScrollChanged clears planet
            // highlights whenever the menu scrolls.
            FindViewById<PlanetMenuScrollView>(Resource.Id.scroll_view).ViewTreeObserver.AddOnScrollChangedListener(this);

            var width = ApplicationContext.Resources.Configuration.ScreenWidthDp;
            var height = ApplicationContext.Resources.Configuration.ScreenHeightDp;

            string text = LoadedData.AnnouncementText;

            if (!string.IsNullOrEmpty(text))
            {
                TextView announcementTextView = FindViewById<TextView>(Resource.Id.announcement_text);
                announcementTextView.SetTextColor(LoadedData.TextColorOverBackground);
                announcementTextView.Visibility = ViewStates.Visible;

                float multiplier = 1;

                try
                {
                    // Invariant culture makes "1.5" parse the same on every device locale. Any
                    // parse failure leaves the multiplier at 1.
                    multiplier = (float)Convert.ToDouble(LoadedData.AnnouncementTextScalar, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    //Do Nothing  
                }

                // The TextSize getter returns pixels but the setter takes scaled pixels, so the
                // value is divided by the scaled density before the multiplier applies. For
                // example, 48 px read back at a scaled density of 3 with a multiplier of 1.5 gives
                // 48 / 3 * 1.5 = 24.
                announcementTextView.TextSize = ((announcementTextView.TextSize / ApplicationContext.Resources.DisplayMetrics.ScaledDensity) * multiplier);

                // Text shorter than 80 characters ends up left-padded with spaces to exactly 80.
                // For example, a 50-character announcement gets 30 leading spaces. Longer text is
                // left unchanged.
                if (text.Length < 80)
                {
                    int spacesToAdd = 80 - text.Length;

                    text = text.PadRight(80 - spacesToAdd, ' ');

                    text = text.PadLeft(80, ' ');
                }

                announcementTextView.Text = text;

                // A TextView set to marquee ellipsizing scrolls only while it is selected.
                announcementTextView.Selected = true;
            }

            leftDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.left_drawer_layout);
            GenerateLeftDrawerItems();

            leftDrawerRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.layout2);

            LeftDrawerListView = FindViewById<ListView>(Resource.Id.left_navigation_drawer);
            LeftDrawerListView.FastScrollEnabled = false;
            LeftDrawerListView.Adapter = new LeftDrawerAdapter(this, StaticUtilities.StaticFontAwesome, leftDrawerItems);
            LeftDrawerListView.ItemClick += LeftDrawer_ItemClick;

            // Makes sure the drawer starts closed.
            leftDrawerLayout.CloseDrawer(leftDrawerRelativeLayout);

            // When a first layout is configured, its sub-screen opens only if some planet's member
            // list contains the matching entry, with "location" as the exception. The version
            // prompt is then skipped, because it sits in the else branch.
            if (!String.IsNullOrEmpty(LoadedData.FirstLayout))
            {
                //Check if any buttons contain the option for this layout and show it if so
                bool includes_coupons = false;
                bool includes_daily = false;
                bool includes_promos = false;
                bool includes_deli_hot = false;
                bool includes_deli_cold = false;
                bool includes_deli_coupons = false;

                foreach (string[] planetMembers in LoadedData.PlanetMenuSettings.Values)
                {
                    foreach (string planetMember in planetMembers)
                    {
                        // Matching ignores case and surrounding spaces. Note that the "promos"
                        // layout is enabled by an "in-store" member, and the deli layouts by
                        // "hot", "cold" and "deli coupons".
                        switch(planetMember.Trim().ToLower())
                        {
                            case "coupons":
                                includes_coupons = true;
                                break;
                            case "daily":
                                includes_daily = true;
                                break;
                            case "in-store":
                                includes_promos = true;
                                break;
                            case "hot":
                                includes_deli_hot = true;
                                break;
                            case "cold":
                                includes_deli_cold = true;
                                break;
                            case "deli coupons":
                                includes_deli_coupons = true;
                                break;
                        }
                    }
                }

                switch (LoadedData.FirstLayout)
                {
                    case "coupons":
                        if (includes_coupons)
                        {
                            // The static initialBody is set before LoadSubMenu, so the screen that
                            // opens can read which tab to start on.
                            DealsCouponsActivity.initialBody = "coupons";

                            StaticUtilities.LoadSubMenu(this, typeof(DealsCouponsActivity));
                        }
                        break;
                    case "daily":
                        if (includes_daily)
                        {
                            DealsCouponsActivity.initialBody = "daily";

                            StaticUtilities.LoadSubMenu(this, typeof(DealsCouponsActivity));
                        }
                        break;
                    case "promos":
                        if (includes_promos)
                        {
                            DealsCouponsActivity.initialBody = "promos";

                            StaticUtilities.LoadSubMenu(this, typeof(DealsCouponsActivity));
                        }
                        break;
                    // Opens the location list without checking planet members.
                    case "location":
                        NearMeActivity.initialBody = "list";

                        StaticUtilities.LoadSubMenu(this, typeof(NearMeActivity));
                        break;
                    case "deli hot":
                        if (includes_deli_hot)
                        {
                            DeliHotColdCouponsActivity.initialBody = "hot";

                            StaticUtilities.LoadSubMenu(this, typeof(DeliHotColdCouponsActivity));
                        }
                        break;
                    case "deli cold":
                        if (includes_deli_cold)
                        {   
                            DeliHotColdCouponsActivity.initialBody = "cold";

                            StaticUtilities.LoadSubMenu(this, typeof(DeliHotColdCouponsActivity));
                        }
                        break;
                    case "deli coupons":
                        if (includes_deli_coupons)
                        {
                            DeliHotColdCouponsActivity.initialBody = "deli coupons";

                            StaticUtilities.LoadSubMenu(this, typeof(DeliHotColdCouponsActivity));
                        }
                        break;
                }
            }
            else if (!hasShownVersionPopup && LoadedData.LatestVersion != StaticUtilities.AppVersion)
            {
                new VersionPopupEventManager()
                {
                    Context = this
                }.ShowVersionPopup();

                hasShownVersionPopup = true;
            }

            DigitalDataReportingInfo digitalDataInfo = new DigitalDataReportingInfo();

            string currentSessionId = "";
            // The registered device id, when present, is sent as the session id.
            DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out currentSessionId);
            digitalDataInfo.SessionId = currentSessionId;
            digitalDataInfo.Event = "Launched Mobile App";
            digitalDataInfo.rdcId = "1";
            digitalDataInfo.odaId = StaticUtilities.StaticAccountIdString;

            // A set TalrizoSoleOdaId replaces rdcId, and odaId is then sent as "0".
            if (!string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId))
            {
                digitalDataInfo.rdcId = LoadedData.TalrizoSoleOdaId;
                digitalDataInfo.odaId = "0";
            }

            digitalDataInfo.crmAccountId = StaticUtilities.StaticAccountIdString;
            digitalDataInfo.PatronPointsLoyaltyId = "";
            digitalDataInfo.UserLoyaltyId = "";

            // Loyalty ids are attached only for a signed-in user. The stored card number is
            // decrypted first, while the phone number is sent as stored.
            if (StaticUtilities.UserSignedIn)
            {
                string puid = "";

                if (DeviceSpecRepository.TryGetDeviceSpecValue("UserCardNumber", out puid))
                {
                    digitalDataInfo.PatronPointsLoyaltyId = StaticUtilities.Decrypt(puid);
                }

                string puidAlt;

                if (DeviceSpecRepository.TryGetDeviceSpecValue("UserPhoneNumber", out puidAlt))
                {
                    digitalDataInfo.UserLoyaltyId = puidAlt;
                }
            }

            digitalDataInfo.BrandName = "";
            digitalDataInfo.ProgramId = StaticUtilities.StaticProgramIdString;
            digitalDataInfo.Referrer = "";
            digitalDataInfo.Channel = "MOBILE APP ANDROID";
            digitalDataInfo.CreationDateTime = DateTime.Now;

            // The returned task is not awaited, so LoadActivityContent finishes without waiting
            // for the report.
            SharedClient.UpdateDigitalDataReportingInformation(digitalDataInfo).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears the sub-menu flag when the user comes back to the home screen from another
        /// activity.
        /// </summary>
        public override void OnActivityReenter(int resultCode, Intent data)
        {
            StaticUtilities.InSubMenu = false;
            base.OnActivityReenter(resultCode, data);
        }

        /// <summary>
        /// Reads the token by calling the Java getToken method on the result object. The server is
        /// updated only if a device id was stored, and Convert.ToInt32 throws if that stored value
        /// is not numeric. The token is saved afterwards either way.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            var token = result.Class.GetMethod("getToken").Invoke(result).ToString();

            DeviceSpec DeviceId = DeviceSpecRepository.ReadDeviceSpecByKeyName("device_id");

            if (DeviceId != null)
            {
                SharedClient.UpdateDeviceInfo(token, Convert.ToInt32(DeviceId.KeyValue));
            }

            DeviceSpecRepository.UpSertDeviceSpec("fcm_token", token);
        }

        /// <summary>
        /// Xamarin.Essentials is set up before the base OnCreate runs, and the bundle is stored for
        /// the later Init call in LoadActivityContent.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            this.savedInstanceState = savedInstanceState;

            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Records this activity as the current one each time it returns to the foreground.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            StaticUtilities.CurrentActivity = this;
        }

        /// <summary>
        /// Builds the drawer labels from every planet's member names, ignoring case and surrounding
        /// spaces. "My Rewards Card" is added once however many planets list it. The other labels
        /// are added once per occurrence, and "Settings" always comes last. The labels must match
        /// the cases in NavigationButtonClicked.
        /// </summary>
        void GenerateLeftDrawerItems()
        {
            leftDrawerItems = new List<string>();

            foreach(string[] planetMembers in LoadedData.PlanetMenuSettings.Values)
            {
                foreach(string planetMember in planetMembers)
                {
                    switch(planetMember.Trim().ToLower())
                    {
                        case "my rewards card":
                        case "profile":
                            if (!leftDrawerItems.Contains("My Rewards Card"))
                            {
                                leftDrawerItems.Add("My Rewards Card");
                            }
                            break;
                        case "notifications":
                            leftDrawerItems.Add("Notifications");
                            break;
                        case "location list":
                        case "locations list":
                            // The label is plural when more than one location is loaded. Both
                            // forms lead to the same list screen.
                            if (LoadedData.locations.Count > 1)
                            {
                                leftDrawerItems.Add("Locations");
                            }
                            else
                            {
                                leftDrawerItems.Add("Location");
                            }
                            break;
                        case "in-store":
                            leftDrawerItems.Add("Promotions");
                            break;
                    }
                }
            }

            leftDrawerItems.Add("Settings");
        }

        private void OpenPatronPointsWebsite(object sender, EventArgs e)
        {
            var uri = Android.Net.Uri.Parse("https://loyalty-platform.example/");
            using (var intent = new Intent(Intent.ActionView, uri))
            {
                StartActivity(intent);
            }
        }

        private void OnCapturePointerEvent(object sender, View.CapturedPointerEventArgs e)
        {
            foreach (var planet in planetMenus)
            {
                planet.UnhighlightAll();
            }
        }

        private void LeftDrawer_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            leftDrawerLayout.CloseDrawer(leftDrawerRelativeLayout);
            // Unchecks the tapped row so it does not stay highlighted when the drawer opens again.
            LeftDrawerListView.SetItemChecked(e.Position, false);

            // The position indexes leftDrawerItems, which is the same list given to the adapter,
            // so the rows and labels stay aligned.
            NavigationButtonClicked(leftDrawerItems[e.Position]);
        }

        private void NavigationButtonClicked(string buttonText)
        {
            // Matching is done in upper case, so the mixed-case drawer labels map onto these
            // cases. Any text that does not match does nothing.
            switch (buttonText.ToUpper())
            {   
                case "SIGN IN":
                case "LOYALTY":
                case "MY REWARDS CARD":
                    StaticUtilities.LoadSubMenu(this, typeof(MyRewardsActivity));
                    break;
                case "MESSAGES":
                case "NOTIFICATIONS":
                    StaticUtilities.LoadSubMenu(this, typeof(NotificationsActivity));
                    break;
                case "LOCATIONS":
                case "LOCATION":
                    NearMeActivity.initialBody = "list";
                    StaticUtilities.LoadSubMenu(this, typeof(NearMeActivity));
                    break;
                case "PROMOTIONS":
                    DealsCouponsActivity.initialBody = "promos";
                    StaticUtilities.LoadSubMenu(this, typeof(DealsCouponsActivity));
                    break;
                case "SETTINGS":
                    StaticUtilities.LoadSubMenu(this, typeof(SettingsActivity));
                    break;
                default:
                    break;
            }
        }

        void HamburgerButtonClickedButton(object sender, EventArgs e)
        {
            HamburgerButtonClicked();
        }

        void HamburgerButtonClicked()
        {
            leftDrawerLayout.OpenDrawer(leftDrawerRelativeLayout);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The action bar's home button opens the left drawer.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                HamburgerButtonClicked();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #region Permissions/Services

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwards the result to Xamarin.Essentials so its pending permission requests can
            // complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Shows the update prompt. Both buttons dismiss the dialog, and OK also opens the app's
        /// Play Store page using a market URI built from the package name.
        /// </summary>
        class VersionPopupEventManager
        {
            Dialog diag;

            public MainActivity Context { get; set; }

            public void ShowVersionPopup()
            {
                using (AlertDialog.Builder builder = new AlertDialog.Builder(Context))
                using (var layout = (LinearLayout)Context.LayoutInflater.Inflate(Resource.Layout.version_popup, null))
                {
                    layout.FindViewById<Button>(Resource.Id.versionPopupDismiss).Click += DismissDialog;
                    layout.FindViewById<Button>(Resource.Id.versionPopupOk).Click += DismissDialog;
                    // OK has two handlers: the dialog is dismissed first, then the store page
                    // opens.
                    layout.FindViewById<Button>(Resource.Id.versionPopupOk).Click += UpdateApp;
                    layout.FindViewById<TextView>(Resource.Id.versionPopupVersionText).Text = "Version " + LoadedData.LatestVersion;

                    builder.SetView(layout.AdjustForScreen());

                    diag = builder.Create();
                    // The dialog is disposed once it has been dismissed by either button.
                    diag.DismissEvent += OnDismiss;
                    diag.Show();
                }
            }

            private void OnDismiss(object sender, EventArgs e)
            {
                diag?.Dispose();
            }

            private void DismissDialog(object sender, EventArgs e)
            {
                diag.Dismiss();
            }

            private void UpdateApp(object sender, EventArgs e)
            {
                using (var uri = Android.Net.Uri.Parse("market://details?id=" + Xamarin.Essentials.AppInfo.PackageName))
                using (var intent = new Intent(Intent.ActionView, uri))
                {
                    Context.StartActivity(intent);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clears the static reference so it does not keep pointing at a destroyed activity.
            StaticUtilities.MainActivityContext = null;
        }

        #endregion

        #region Planet Menu Related Code

        /// <summary>
        /// Builds one planet view per configured menu that PlanetMenuUtilities allows on the main
        /// page. Views alternate left and right gravity, and only views that are added to the
        /// layout take part in that alternation.
        /// </summary>
        void AddPlanetsToLayout(LinearLayout buttonLayout)
        {
            Dictionary<string, string[]> planetMenusData = LoadedData.PlanetMenuSettings;

            bool hasClubs = false;
            bool hasPoints = false;

            foreach (var menu in planetMenusData)
            {
                if(menu.Key == "Clubs")
                {
                    hasClubs = true;
                }

                if (menu.Key == "Points")
                {
                    hasPoints = true;
                }
            }

            // When both "Clubs" and "Points" are configured, "Clubs" is removed from the
            // dictionary read from LoadedData, so only Points shows.
            if(hasClubs && hasPoints)
            {
               planetMenusData.Remove("Clubs");
            }

            // Every planet shares this height, which is 52% of the screen width converted from dp
            // to pixels. For example, a 400 dp wide screen at density 2.75 gives 400 × 0.52 × 2.75
            // = 572 px.
            using (ViewGroup.LayoutParams planetMenuParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, Convert.ToInt32(Application.Context.Resources.Configuration.ScreenWidthDp * .52f * Application.Context.Resources.DisplayMetrics.Density)))
            {
                // Any planets from a previous build are disposed and the list is replaced before
                // new views are created.
                planetMenus?.ForEach(menu =>
                {
                    menu?.Dispose();
                });

                planetMenus = new List<PlanetMenu>();

                GC.Collect();

                bool nextIsRight = false;

                foreach(var planetMenuData in planetMenusData)
                {
                    if(PlanetMenuUtilities.PlanetShowsOnMainPage(planetMenuData.Key))
                    {
                        PlanetMenu planetMenu = PlanetMenuUtilities.LoadPlanetMenuByName(planetMenuData.Key, buttonLayout.Context);

                        if (planetMenu != null)
                        {
                            List<MoonButton> moonButtons = new List<MoonButton>();

                            for (int i = 0; i < planetMenuData.Value.Length; i++)
                            {
                                // Moon names that PlanetMenuUtilities cannot resolve give null and
                                // are skipped.
                                MoonButton moonButton = PlanetMenuUtilities.LoadMoonButtonByName(planetMenuData.Value[i], this.Resources, planetMenu);
                                if (moonButton != null)
                                {
                                    moonButtons.Add(moonButton);
                                }
                            }

                            // These core planets are left out entirely when none of their moons
                            // resolved. Any other planet is still added even with zero moons.
                            if ((planetMenuData.Key.ToLower() == "deli" ||
                                planetMenuData.Key.ToLower() == "locations" ||
                                planetMenuData.Key.ToLower() == "loyalty" ||
                                planetMenuData.Key.ToLower() == "points" ||
                                planetMenuData.Key.ToLower() == "promotions" ||
                                planetMenuData.Key.ToLower() == "couponsplanet") &&
                                moonButtons.Count == 0)
                            {
                                continue;
                            }
                            else
                            {
                                planetMenu.moonButtons = moonButtons.ToArray();

                                if (nextIsRight)
                                {
                                    planetMenu.gravity = PlanetMenu.PlanetMenuGravity.RIGHT;
                                }
                                else
                                {
                                    planetMenu.gravity = PlanetMenu.PlanetMenuGravity.LEFT;
                                }

                                // Changes only after a planet is actually added, so skipped
                                // planets do not break the left/right pattern. The first added
                                // planet is LEFT, the second RIGHT, and so on.
                                nextIsRight = !nextIsRight;

                                planetMenu.LayoutParameters = planetMenuParams;

                                buttonLayout.AddView(planetMenu);

                                planetMenus.Add(planetMenu);
                            }
                        }
                    }
                }
            }
        }

        private void OnScrollMoved(object sender, View.ScrollChangeEventArgs e)
        {
            foreach (var planet in planetMenus)
            {
                planet.UnhighlightAll();
            }
        }

        /// <summary>
        /// Called by the ViewTreeObserver that was registered in LoadActivityContent.
        /// </summary>
        public void OnScrollChanged()
        {
            foreach (var planet in planetMenus)
            {
                planet.UnhighlightAll();
            }
        }

        #endregion
    }
}
