/*
 * Two portrait screens in an age-restricted promotions flow, both leaving the bottom navigation
 * invisible and clearing StaticUtilities.InSubMenu on Back. CertifyConsent shows product-category
 * checkboxes and a consent box, keeps the category boxes and their parent Tobacco box in step,
 * validates on submit, then on a worker thread saves the chosen offer codes locally, updates the
 * user's EAIV record through the shared web client and opens IdentityQuiz, re-enabling the button
 * with an error on failure. ChooseAgeRestrictedActivity builds two full-width image buttons whose
 * touch handler swaps pressed images and, on release, picks the next screen per vendor.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using TemplateApp.Utilities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Models;
using Android.Text.Method;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace TemplateApp
{
    [Activity(Label = "CertifyConsentActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class CertifyConsent : NeedsInternetActivity
    {
        /// <summary>
        /// Cached by LoadActivityContent; the five sub-category boxes and Tobacco are linked by
        /// CheckBoxCheckEvent, and the consent box gates submission.
        /// </summary>
        private CheckBox _cbxTobacco,
             _cbxCigarettes,
            _cbxCigars,
            _cbxDip,
            _cbxSnus,
            _cbxOral,
            _cbxAlcohol,
            _cbxLottery,
            _cbxConsent;
        private Button _btnSubmit;
        private TextView _txtSkip;

        protected override string PageTitle => "CERTIFY & CONSENT";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        /// <summary>
        /// Run by the base activity to build the screen. Each view is looked up only while its
        /// field is null, so running this again resets every box to unchecked and hides the
        /// messages without attaching a second Click handler.
        /// </summary>
        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.ConsentCertifyAlert);
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);
            FindViewById(Resource.Id.bottom_navigation).Visibility = ViewStates.Invisible;
            this.FindViewById<LinearLayout>(Resource.Id.consent_parent).SetPadding(20, 30, 35, 20);
            // Both message lines start out removed from the layout; the wait line appears only
            // while a submission is in progress.
            this.FindViewById<TextView>(Resource.Id.error_text).Text = "";
            this.FindViewById<TextView>(Resource.Id.error_text).Visibility = ViewStates.Gone;
            this.FindViewById<TextView>(Resource.Id.wait_text).Visibility = ViewStates.Gone;

            
            if (_cbxConsent == null)
            {
                _cbxConsent = (CheckBox)FindViewById(Resource.Id.cbxConsent);
                // Built only on the first lookup, with the retailer name from StaticUtilities
                // placed into the sentence.
                _cbxConsent.Text = "By clicking NEXT, I consent to " + StaticUtilities.StaticAccountRetailerName;
                _cbxConsent.Text += " selling my personal information (such as name, date of birth, email, etc.) to Talrizo's tobacco operating companies including Phillip Morris USA Inc., U.S. Smokeless Tobacco Company, John Middleton Co., Helix Innovations, and their affiliates, so that I may receive their marketing or other communications.";
            }
                _cbxConsent.Checked = false;
            if (_cbxTobacco == null)
            {
                _cbxTobacco = (CheckBox)FindViewById(Resource.Id.cbxTobacco);
                _cbxTobacco.Click += CheckBoxCheckEvent;
            }
            _cbxTobacco.Checked = false;
            if (_cbxCigarettes == null)
            {
                _cbxCigarettes = (CheckBox)FindViewById(Resource.Id.cbxCigarettes);
                _cbxCigarettes.Click += CheckBoxCheckEvent;
            }
            _cbxCigarettes.Checked = false;
            if (_cbxCigars == null)
            {
                _cbxCigars = (CheckBox)FindViewById(Resource.Id.cbxCigars);
                _cbxCigars.Click += CheckBoxCheckEvent;
            }
            _cbxCigars.Checked = false;
            if (_cbxDip == null)
            {
                _cbxDip = (CheckBox)FindViewById(Resource.Id.cbxDip);
                _cbxDip.Click += CheckBoxCheckEvent;
            }
            _cbxDip.Checked = false;
            if (_cbxSnus == null)
            {
                _cbxSnus = (CheckBox)FindViewById(Resource.Id.cbxSnus);
                _cbxSnus.Click += CheckBoxCheckEvent;
            }
            _cbxSnus.Checked = false;
            if (_cbxOral == null)
            {
                _cbxOral = (CheckBox)FindViewById(Resource.Id.cbxOral);
                _cbxOral.Click += CheckBoxCheckEvent;
            }
            _cbxOral.Checked = false;
            if (_cbxAlcohol == null)
            {
                _cbxAlcohol = (CheckBox)FindViewById(Resource.Id.cbxAlcohol);
            }
            _cbxAlcohol.Checked = false;
            if (_cbxLottery == null)
            {
                _cbxLottery = (CheckBox)FindViewById(Resource.Id.cbxLottery);
                _cbxLottery.Click += CheckBoxCheckEvent;
            }
            _cbxLottery.Checked = false;
            if (_btnSubmit == null)
            {
                _btnSubmit = FindViewById<Button>(Resource.Id.button_clicked);
                _btnSubmit.Click += ButtonClickedConsentSubmit;
            }
            if (_txtSkip == null)
            {
                _txtSkip = FindViewById<TextView>(Resource.Id.button_skip);
                _txtSkip.Click += ButtonClickedConsentCancel;
            }
        }

        /// <summary>
        /// Boxes are told apart by their displayed text, so each label here must match the layout
        /// exactly. Checking or unchecking Tobacco sets all five sub-categories to the same state;
        /// checking a sub-category checks Tobacco, and unchecking one clears Tobacco only when the
        /// other four are unchecked too. Setting Checked from code does not raise Click, so these
        /// changes do not cascade back into this handler.
        /// </summary>
        private void CheckBoxCheckEvent(object sender, EventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            if(check.Text == "Tobacco")
            {
                if(check.Checked)
                {
                    _cbxCigarettes.Checked = true;
                    _cbxCigars.Checked = true;
                    _cbxDip.Checked = true;
                    _cbxSnus.Checked = true;
                    _cbxOral.Checked = true;
                }
                else
                {
                    _cbxCigarettes.Checked = false;
                    _cbxCigars.Checked = false;
                    _cbxDip.Checked = false;
                    _cbxSnus.Checked = false;
                    _cbxOral.Checked = false;
                }
            }
            // For example, with Cigarettes and Dip checked, unchecking Cigarettes leaves Tobacco
            // checked because Dip still is; unchecking Dip afterwards clears it.
            if (check.Text == "Cigarettes")
            {
                if (check.Checked)
                { 
                    _cbxTobacco.Checked = true;
                }
                else
                {
                    if (!_cbxCigars.Checked && !_cbxDip.Checked && !_cbxSnus.Checked && !_cbxOral.Checked)
                    {
                        _cbxTobacco.Checked = false;
                    }
                }
            }
            if (check.Text == "Cigars")
            {
                if (check.Checked)
                {
                    _cbxTobacco.Checked = true;
                }
                else
                {
                    if (!_cbxCigarettes.Checked && !_cbxDip.Checked && !_cbxSnus.Checked && !_cbxOral.Checked)
                    {
                        _cbxTobacco.Checked = false;
                    }
                }
            }
            if (check.Text == "Dip")
            {
                if (check.Checked)
                {
                    _cbxTobacco.Checked = true;
                }
                else
                {
                    if (!_cbxCigarettes.Checked && !_cbxCigars.Checked && !_cbxSnus.Checked && !_cbxOral.Checked)
                    {
                        _cbxTobacco.Checked = false;
                    }
                }
            }
            if (check.Text == "Snus")
            {
                if (check.Checked)
                {
                    _cbxTobacco.Checked = true;
                }
                else
                {
                    if (!_cbxCigarettes.Checked && !_cbxCigars.Checked && !_cbxDip.Checked && !_cbxOral.Checked)
                    {
                        _cbxTobacco.Checked = false;
                    }
                }
            }
            if (check.Text == "Oral Nicotine Products")
            {
                if (check.Checked)
                {
                    _cbxTobacco.Checked = true;
                }
                else
                {
                    if (!_cbxCigarettes.Checked && !_cbxCigars.Checked && !_cbxDip.Checked && !_cbxSnus.Checked)
                    {
                        _cbxTobacco.Checked = false;
                    }
                }
            }

        }

        /// <summary>
        /// The button is disabled and the wait line shown before validating, so a second tap cannot
        /// start another submission while one runs; every failing path turns the button back on.
        /// </summary>
        private void ButtonClickedConsentSubmit(object sender, System.EventArgs e)
        {
            _btnSubmit.Enabled = false;
            _btnSubmit.Clickable = false;
            _btnSubmit.Invalidate();
            this.FindViewById<TextView>(Resource.Id.error_text).Text = "";
            this.FindViewById<TextView>(Resource.Id.error_text).Visibility = ViewStates.Gone;
            this.FindViewById<TextView>(Resource.Id.wait_text).Visibility = ViewStates.Visible;
            StringBuilder errBuilder = new StringBuilder();
            bool isValid = false;
            // At least one of the five sub-categories must be checked; Tobacco on its own does not
            // count.
            if (_cbxCigarettes.Checked || _cbxCigars.Checked || _cbxDip.Checked || _cbxSnus.Checked || _cbxOral.Checked)
            {
                isValid = true;
            }
            else
            {
                errBuilder.Append("Please check at least one tobacco offer");
            }
            // Missing consent fails validation even when a category is checked; with both problems
            // the two messages are joined by a newline.
            if (_cbxConsent.Checked == false)
            {
                if (errBuilder.Length > 0)
                {
                    errBuilder.Append("\n");
                }
                errBuilder.Append("Please check consent box");
                isValid = false;
            }
            if (isValid == false)
            {
                _btnSubmit.Enabled = true;
                _btnSubmit.Clickable = true;
                _btnSubmit.Invalidate();
                this.FindViewById<TextView>(Resource.Id.error_text).Text = errBuilder.ToString();
                this.FindViewById<TextView>(Resource.Id.error_text).Visibility = ViewStates.Visible;
                this.FindViewById<TextView>(Resource.Id.wait_text).Visibility = ViewStates.Gone;
            }
            else
            {
                SubmitCertifyConsentInformation();
            }

        }

        /// <summary>
        /// Being async void, it returns to the click handler at the first await without being
        /// awaited. The work runs on a thread-pool thread, and any exception inside, such as a
        /// short date string, ends in FailedSubmission.
        /// </summary>
        private async void SubmitCertifyConsentInformation()
        {
            await Task.Run(async () =>
            {
                try
                {
                    // Collects fixed offer codes, comma-separated, in the order of the boxes:
                    // Cigars and Snus checked gives "7263,7265".
                    StringBuilder offersResponded = new StringBuilder();
                    if (_cbxCigarettes.Checked)
                    {
                        offersResponded.Append("7262");
                    }
                    if (_cbxCigars.Checked)
                    {
                        if (offersResponded.Length > 0)
                        {
                            offersResponded.Append(",");
                        }
                        offersResponded.Append("7263");
                    }
                    if (_cbxDip.Checked)
                    {
                        if (offersResponded.Length > 0)
                        {
                            offersResponded.Append(",");
                        }
                        offersResponded.Append("7264");
                    }
                    if (_cbxSnus.Checked)
                    {
                        if (offersResponded.Length > 0)
                        {
                            offersResponded.Append(",");
                        }
                        offersResponded.Append("7265");
                    }
                    if (_cbxOral.Checked)
                    {
                        if (offersResponded.Length > 0)
                        {
                            offersResponded.Append(",");
                        }
                        offersResponded.Append("8437");
                    }

                    // Saved on the device before the server call, so these values stay stored even
                    // if the update below fails.
                    DeviceSpecRepository.UpSertDeviceSpec("UserEAIVStatus", "2");
                    DeviceSpecRepository.UpSertDeviceSpec("UserEAIVTobaccoResponses", offersResponded.ToString());

                    // The record comes from StaticUtilities; its status, channel, audit user
                    // fields and account id are overwritten before sending.
                    TalrizoEAIVCust eaivCust = StaticUtilities.GetUserEAIVInformation();
                    eaivCust.eaiv_status = 2;
                    eaivCust.channel = "MOBILE";
                    eaivCust.insert_user = "SymeVel";
                    eaivCust.last_modified_user = "SymeVel";
                    eaivCust.account_id = StaticUtilities.StaticAccountIdInt;

                    // Expects at least eight digits and splits them four, two, two: "19800102"
                    // becomes "1980-01-02". A shorter string throws and is caught below.
                    eaivCust.dob = eaivCust.dob.Substring(0, 4) + "-" + eaivCust.dob.Substring(4, 2) + "-" + eaivCust.dob.Substring(6, 2);

                    // Only a negative row count counts as failure here; ConfigureAwait(false)
                    // keeps the rest of the work off the UI thread.
                    int rows = await WebClients.SharedClient.UpdateTalrizoEAIVCustByModel(eaivCust).ConfigureAwait(false);
                    if (rows < 0)
                    {
                        FailedSubmission();
                        return;
                    }
                    using (var intent = new Intent(this, typeof(IdentityQuiz)))
                    {
                        // NoHistory keeps the quiz out of the back stack once the user leaves it.
                        intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.PreviousIsTop);
                        StartActivity(intent);
                    }
                }
                catch (Exception) { FailedSubmission(); }
            });
        }

        /// <summary>
        /// Callable from any thread; the view changes are posted to the UI thread because views may
        /// only be touched there.
        /// </summary>
        private void FailedSubmission()
        {
            RunOnUiThread(FailedSubmissionUIThread);
        }
        /// <summary>
        /// Returns the screen to its pre-submit state with a generic message in place of the wait
        /// line.
        /// </summary>
        private void FailedSubmissionUIThread()
        {
            _btnSubmit.Enabled = true;
            _btnSubmit.Clickable = true;
            _btnSubmit.Invalidate();
            this.FindViewById<TextView>(Resource.Id.error_text).Text = "Unexpected error occurred.\nPlease try again later.";
            this.FindViewById<TextView>(Resource.Id.error_text).Visibility = ViewStates.Visible;
            this.FindViewById<TextView>(Resource.Id.wait_text).Visibility = ViewStates.Gone;
        }


        /// <summary>
        /// Skip behaves exactly like Back, so it also clears the sub-menu flag.
        /// </summary>
        private void ButtonClickedConsentCancel(object sender, System.EventArgs e)
        {
            OnBackPressed();
        }

        // Life Cycle Events

        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }


    }

    /// <summary>
    /// The activity is the touch listener for both image buttons and tells them apart by the ids 1
    /// and 2 set in LoadActivityContent.
    /// </summary>
    [Activity(Label = "ChooseAgeRestrictedActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChooseAgeRestrictedActivity : NeedsInternetActivity, View.IOnTouchListener
    {
        protected override string PageTitle => "TOBACCO PROMOTIONS";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
        }
        protected override void OnStart()
        {
            base.OnStart();
            
        }

        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.ChooseAgeRestrictedActivity);
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);
            FindViewById(Resource.Id.bottom_navigation).Visibility = ViewStates.Invisible;

            LinearLayout verticalNavAges = this.FindViewById<LinearLayout>(Resource.Id.verticalNavAges);
            verticalNavAges.SetPadding(20, 30, 35, 20);

            ImageButton imageBtnTalrizo = new ImageButton(this);
            // The drawable id is found by field name through reflection on Resource.Drawable.
            int talrizo_promo_id = (int)(typeof(Resource.Drawable).GetField("talrizo_promos_inactive").GetValue(null));
            imageBtnTalrizo.SetBackgroundResource(talrizo_promo_id);
            Drawable drawable = GetDrawable(talrizo_promo_id);
            // Height is scaled by the factor that stretches the image to the screen width, keeping
            // its aspect ratio: a 600×300 image on a 1080-pixel-wide screen gives a scale of 1.8
            // and a height of 540.
            var originalHeight = drawable.IntrinsicHeight;
            var originalWidth = (float)drawable.IntrinsicWidth;
            var wScale = this.Resources.DisplayMetrics.WidthPixels / originalWidth;
            var newHeight = originalHeight * wScale;
            imageBtnTalrizo.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)newHeight);
            imageBtnTalrizo.SetOnTouchListener(this);
            // OnTouch switches on this id, so it must stay distinct from the other button's id and
            // match the cases there.
            imageBtnTalrizo.Id = 1;
            verticalNavAges.AddView(imageBtnTalrizo);

            ImageButton imageBtnCyrotor = new ImageButton(this);
            int cyrotor_promo_id = (int)(typeof(Resource.Drawable).GetField("cyrotor_promos_inactive").GetValue(null));
            imageBtnCyrotor.SetBackgroundResource(cyrotor_promo_id);
            drawable = GetDrawable(cyrotor_promo_id);
            originalHeight = drawable.IntrinsicHeight;
            originalWidth = (float)drawable.IntrinsicWidth;
            wScale = this.Resources.DisplayMetrics.WidthPixels / originalWidth;
            newHeight = originalHeight * wScale;
            imageBtnCyrotor.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)newHeight);
            imageBtnCyrotor.SetOnTouchListener(this);
            imageBtnCyrotor.Id = 2;
            verticalNavAges.AddView(imageBtnCyrotor);
        }

        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }
        /// <summary>
        /// Picks the next screen for a vendor. For "talrizo", a remote lookup runs only when no sole
        /// ODA id is loaded, and the next screen opens once it answers.
        /// </summary>
        private async void SubmitUrlClick(string vendor)
        {
            if (vendor == "talrizo")
            {
                string touchless_flag = "N";
                if (string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId))
                {
                    var talrizoTouchlessFlagResult = await WebClients.SharedClient.SelectAccountIDByAccountID(StaticUtilities.StaticAccountIdString);
                    if (talrizoTouchlessFlagResult != null && talrizoTouchlessFlagResult.Rows.Count > 0)
                    {
                        if (talrizoTouchlessFlagResult.Rows[0]["oda_enabled_flag"].ToString() == "Y")
                        {
                            touchless_flag = "Y";
                        }                        
                    }
                }
                // The lookup result matters only when no sole ODA id is loaded; a null result or
                // empty table leaves the flag at "N". Either a loaded id or "Y" in the first row
                // skips straight to AgeRestrictedActivity; otherwise AgeVerifyActivity comes
                // first.
                if (string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId) && touchless_flag == "N")
                {
                    using (var intent = new Intent(this, typeof(AgeVerifyActivity)))
                    {
                        intent.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intent);
                    }
                }
                else
                {
                    using (var intent = new Intent(this, typeof(AgeRestrictedActivity)))
                    {
                        intent.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intent);
                    }
                }
            }
            else if (vendor == "cyrotor")
            {
                // Level "1" opens the external mobile URL in another app as a new task; any other
                // level goes through CyrotorAgeVerifyActivity first.
                if (LoadedData.CyrotorDppLevel == "1")
                {
                    Android.Net.Uri url = Android.Net.Uri.Parse(LoadedData.ExternalMobileUrl);
                    using (var intent = new Intent(Intent.ActionView, url))
                    {
                        intent
                            .AddFlags(ActivityFlags.ClearTop)
                            .AddFlags(ActivityFlags.NewTask);
                        StartActivity(intent);
                    }
                }
                else
                {
                    using (var intent = new Intent(this, typeof(CyrotorAgeVerifyActivity)))
                    {
                        intent.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intent);
                    }
                }
            }
        }


        /// <summary>
        /// Shows the active image while pressed and restores the inactive one on release or cancel;
        /// only release triggers navigation. Returning true consumes every event, so the
        /// ImageButton's own click handling never runs.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            string vendor = "";
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    switch (v.Id)
                    {
                        case 1:
                            v.SetBackgroundResource(Resource.Drawable.talrizo_promos_active);
                            break;
                        case 2:
                            v.SetBackgroundResource(Resource.Drawable.cyrotor_promos_active);
                            break;
                    }
                    break;
                case MotionEventActions.Up:
                    switch (v.Id)
                    {
                        case 1:
                            v.SetBackgroundResource(Resource.Drawable.talrizo_promos_inactive);
                            vendor = "talrizo";
                            break;
                        case 2:
                            v.SetBackgroundResource(Resource.Drawable.cyrotor_promos_inactive);
                            vendor = "cyrotor";
                            break;
                    }
                    // Not awaited, so navigation happens whenever any lookup in SubmitUrlClick
                    // finishes. A release on an unknown id passes an empty vendor, which matches
                    // neither branch there and opens nothing.
                    SubmitUrlClick(vendor);
                    break;
                case MotionEventActions.Cancel:
                    switch (v.Id)
                    {
                        case 1:
                            v.SetBackgroundResource(Resource.Drawable.talrizo_promos_inactive);
                            break;
                        case 2:
                            v.SetBackgroundResource(Resource.Drawable.cyrotor_promos_inactive);
                            break;
                    }                    
                    break;
                default:
                    break;
            }
            return true;
        }
    }
}
