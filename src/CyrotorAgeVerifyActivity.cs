/*
 * Collects a customer's identity details, checks them on the device (including an age of at least
 * 21), and sends the user on to an external age verification site. LoadActivityContent builds the
 * screen and, for a signed-in user, looks up an existing verification record by stored card and
 * customer ids. A positive status opens the site at once; otherwise the form is prefilled from the
 * account. SubmitAgeVerifyInformation validates the form on the UI thread. A background task then
 * looks up a record by name, city and birth date and either opens the site directly or asks
 * LexisNexis to verify, recording a pass before opening it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Data;
using System.Threading.Tasks;
using TemplateApp.Models;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using Android.Net;
using Android.Content;
using System.Text.RegularExpressions;
using System.Text;
using TemplateApp.SqliteRepositories;

namespace TemplateApp
{
    /// <summary>
    /// Locked to portrait; MainActivity is the declared parent for up navigation.
    /// </summary>
    [Activity(Label = "CyrotorAgeVerifyActivity", Theme = "@style/AppTheme", ParentActivity = (typeof(MainActivity)), ScreenOrientation = ScreenOrientation.Portrait)]
    public class CyrotorAgeVerifyActivity : NeedsInternetActivity
    {
        /// <summary>
        /// The ten form inputs stay null until ClearFormFields binds them from the layout on its
        /// first call; FillFormWithCardMemberUser and SubmitAgeVerifyInformation read them without
        /// binding, so that call must have run first.
        /// </summary>
        private EditText _etFirstName;
        private EditText _etLastName;
        private EditText _etAddress;
        private EditText _etCity;
        private EditText _etState;
        private EditText _etZipCode;
        private EditText _etPhone;
        private EditText _etBirthDate;
        private EditText _etEmail;
        private EditText _etLast4Ssn;

        protected override string PageTitle
        {
            get
            {
                return "AGE VERIFY";
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Declared async void because it awaits a network lookup; the layout and all three button
        /// handlers are set up before the first await, so the form can be used while the lookup is
        /// still running.
        /// </summary>
        protected override async void LoadActivityContent()
        {
            SetContentView(Resource.Layout.CyrotorAgeVerify);

            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);

            // The progress bar starts hidden and nothing in this class shows it again.
            FindViewById(Resource.Id.AgeVerifyProgressBar).Visibility = ViewStates.Invisible;

            this.FindViewById<LinearLayout>(Resource.Id.LinearLayoutAgeVerifyForm).SetPadding(20, 30, 35, 20);
            this.FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Click += ButtonClickedAgeVerifySubmit;
            this.FindViewById<Button>(Resource.Id.ButtonAgeVerifyCancel).Click += ButtonClickedAgeVerifyCancel;
            this.FindViewById<Button>(Resource.Id.ButtonAgeVerifyClear).Click += ButtonClickedAgeVerifyClear;

            // The result and message views start hidden and the form visible; submit, validation
            // and the failure handlers toggle these same two text views later.
            this.FindViewById<TextView>(Resource.Id.TextViewAgeVerifyResult).Visibility = ViewStates.Gone;
            this.FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Visibility = ViewStates.Gone;
            this.FindViewById<ScrollView>(Resource.Id.ScrollViewCyrotorAgeVerifyForm).Visibility = ViewStates.Visible;

            if (StaticUtilities.UserSignedIn)
            {
                var thisUser = StaticUtilities.GetUserAccountInformation();

                // Card and customer ids are kept encrypted in the device spec table and decrypted
                // here; Convert.ToInt32 below throws if the decrypted text is not a whole number.
                var userCardId = StaticUtilities.Decrypt(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId").KeyValue);
                var userCustId = StaticUtilities.Decrypt(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCustId").KeyValue);
                
                // Lookup key for an existing record: id 0, the signed-in card and customer ids,
                // and the account's first and last names.
                CyrotorAgeVerificationCust tmpCyrotorAgeCust = new CyrotorAgeVerificationCust();
                tmpCyrotorAgeCust.cyrotor_age_verification_cust_id = 0;
                tmpCyrotorAgeCust.card_id = Convert.ToInt32(userCardId);
                tmpCyrotorAgeCust.cust_id = Convert.ToInt32(userCustId);
                tmpCyrotorAgeCust.first_name = thisUser.FirstName;
                tmpCyrotorAgeCust.last_name = thisUser.LastName;

                //check age verification table
                int tmpAgeVerificationStatus = 0;
                string tmpLexId = "";
                string tmpCardNum = "";
                ClearFormFields();//bind the fields first: the form stays on screen, and can be submitted, on every path
                // If no row comes back, the status stays 0, and a missing record falls through to
                // prefilling the form.
                DataTable tmpDataTable = await SharedClient.SelectCyrotorAgeVerificationCustByModel(tmpCyrotorAgeCust);
                if (tmpDataTable != null && tmpDataTable.Rows.Count > 0)
                {
                    // Only the first returned row is read; any further rows are ignored.
                    tmpLexId = tmpDataTable.Rows[0]["lex_id"].ToString();
                    tmpCardNum = tmpDataTable.Rows[0]["card_num"].ToString();
                    tmpAgeVerificationStatus = Convert.ToInt32(tmpDataTable.Rows[0]["age_verification_status"]);
                }
                // A status above 0 means a verification was already recorded, so the user skips
                // the form and goes straight to the external site with the stored lex id and card
                // number.
                if (tmpAgeVerificationStatus > 0)
                {
                    //link to cyrotor age verification site with card num, lex id
                    string tmpUrl = LoadedData.ExternalMobileUrl;
                    // Ensures exactly one slash before the query, so a base without a trailing
                    // slash becomes base/?lexid=L&loyaltyid=C and one with it is left unchanged.
                    if (!tmpUrl.EndsWith("/"))
                    {
                        tmpUrl += "/";
                    }
                    tmpUrl += "?lexid=";
                    tmpUrl += tmpLexId;
                    tmpUrl += "&loyaltyid=";
                    tmpUrl += tmpCardNum;
                    var uri = Android.Net.Uri.Parse(tmpUrl);
                    // The URL goes to whichever app handles ACTION_VIEW for it. NewTask starts
                    // that app in its own task, and ClearTop clears any activities above it if it
                    // is already running there.
                    using (var intent = new Intent(Intent.ActionView, uri))
                    {
                        intent.AddFlags(ActivityFlags.ClearTop).AddFlags(ActivityFlags.NewTask);
                        StartActivity(intent);
                    }
                }
                else
                {
                    ClearFormFields();//be sure all fields cleared before filling
                    FillFormWithCardMemberUser(thisUser);
                }
            }
            else
            {
                ClearFormFields();
            }
        }   

        /// <summary>
        /// Copies only non-empty account values, so a field the account lacks stays as
        /// ClearFormFields left it, empty; birth date and last 4 SSN are never prefilled and must
        /// be typed by the user.
        /// </summary>
        private void FillFormWithCardMemberUser(CardMemberUser pUser)
        {
            if (!string.IsNullOrEmpty(pUser.FirstName))
            {
                _etFirstName.Text = pUser.FirstName;
            }
            if (!string.IsNullOrEmpty(pUser.LastName))
            {
                _etLastName.Text = pUser.LastName;
            }            
            if (!string.IsNullOrEmpty(pUser.Address1))
            {
                _etAddress.Text = pUser.Address1;
            }
            if (!string.IsNullOrEmpty(pUser.City))
            {
                _etCity.Text = pUser.City;
            }
            if (!string.IsNullOrEmpty(pUser.State))
            {
                _etState.Text = pUser.State;
            }
            if (!string.IsNullOrEmpty(pUser.Zip))
            {
                // Only the first five characters of a longer zip are kept, so 12345-6789 becomes
                // 12345.
                if (pUser.Zip.Length > 5)
                {
                    _etZipCode.Text = pUser.Zip.Substring(0, 5);
                }
                else
                {
                    _etZipCode.Text = pUser.Zip;
                }                
            }
            if (!string.IsNullOrEmpty(pUser.PhoneNumber))
            {
                _etPhone.Text = pUser.PhoneNumber;
            }
            if (!string.IsNullOrEmpty(pUser.Email))
            {
                _etEmail.Text = pUser.Email;
            }
        }

        /// <summary>
        /// Binds each input on first use, then empties all ten, makes submit clickable again and
        /// hides the result and message views; the Clear button calls this, which is how submit
        /// becomes usable again after FailedSubmissionUIThread disables it.
        /// </summary>
        private void ClearFormFields()
        {
            // Each null check means FindViewById runs once per field, on the first call; later
            // calls only reset the text.
            if (_etFirstName == null)
            {
                _etFirstName = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyFirstName);
            }
            if (_etLastName == null)
            {
                _etLastName = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyLastName);
            }
            if (_etAddress == null)
            {
                _etAddress = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyAddress);
            }
            if (_etCity == null)
            {
                _etCity = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyCity);
            }
            if (_etState == null)
            {
                _etState = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyState);
            }
            if (_etZipCode == null)
            {
                _etZipCode = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyZipCode);
            }
            if (_etPhone == null)
            {
                _etPhone = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyPhone);
            }
            if (_etBirthDate == null)
            {
                _etBirthDate = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyDateOfBirth);
            }
            if (_etEmail == null)
            {
                _etEmail = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyEmail);
            }
            if (_etLast4Ssn == null)
            {
                _etLast4Ssn = FindViewById<EditText>(Resource.Id.EditTextAgeVerifyLast4Ssn);
            }

            _etFirstName.Text = "";
            _etLastName.Text = "";
            _etAddress.Text = "";
            _etCity.Text = "";
            _etState.Text = "";
            _etZipCode.Text = "";
            _etPhone.Text = "";
            _etBirthDate.Text = "";
            _etEmail.Text = "";
            _etLast4Ssn.Text = "";

            // Invalidate redraws the button so the changed clickable state is reflected on screen.
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Clickable = true;
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Invalidate();

            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyResult).Visibility = ViewStates.Gone;
            this.FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Text = "";
            this.FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Visibility = ViewStates.Gone;
        }

        private void ButtonClickedAgeVerifySubmit(object sender, EventArgs e)
        {
            SubmitAgeVerifyInformation();
        }

        private void ButtonClickedAgeVerifyCancel(object sender, EventArgs e)
        {
            // Goes through the OnBackPressed override below, so InSubMenu is cleared the same way
            // as with the system back key.
            this.OnBackPressed();
        }

        private void ButtonClickedAgeVerifyClear(object sender, EventArgs e)
        {
            ClearFormFields();
        }

        /// <summary>
        /// Validation runs on the UI thread and gathers every problem into one newline-separated
        /// message rather than stopping at the first; only when none are found is the lookup and
        /// service call handed to a background task.
        /// </summary>
        private async void SubmitAgeVerifyInformation()
        {
            // While a check is in progress, submit is not clickable, which stops further taps from
            // starting a second submission; validation errors and FailedVerification make it
            // clickable again, FailedSubmission does not.
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Clickable = false;
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Invalidate();
            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyResult).Visibility = ViewStates.Visible;
            this.FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Text = "";
            this.FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Visibility = ViewStates.Gone;

            // Every append first checks sb.Length, so messages are joined by newlines without a
            // leading one; sb being non-empty at the end is the only sign that validation failed.
            var sb = new StringBuilder();
            // These stay 0 unless the birth date parses; the background task rebuilds the date
            // from them, which holds because it only runs when validation left sb empty, and that
            // requires a fully valid birth date.
            int tmpDay = 0;
            int tmpMonth = 0;
            int tmpYear = 0;
            if (string.IsNullOrEmpty(_etFirstName.Text))
            {
                sb.Append("First Name is required");
            }
            if (string.IsNullOrEmpty(_etLastName.Text))
            {
                if (sb.Length > 0)
                {
                    sb.Append("\n");
                }
                sb.Append("Last Name is required");
            }
            // Only the length is checked: exactly four characters of any kind pass.
            if (string.IsNullOrEmpty(_etLast4Ssn.Text) || _etLast4Ssn.Text.Length != 4)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\n");
                }
                sb.Append("Last 4 SSN is required");
            }
            if (string.IsNullOrEmpty(_etBirthDate.Text))
            {
                if (sb.Length > 0)
                {
                    sb.Append("\n");
                }
                sb.Append("Birth Date is required");
            }
            else
            {
                // Two formats are accepted: slash separated month/day/year, where parts need no
                // leading zeros (7/4/1990), or eight characters MMDDYYYY with no separators
                // (07041990).
                if (_etBirthDate.Text.Contains("/"))
                {
                    // Parts are read in month, day, year order: index 0 month, 1 day, 2 year;
                    // anything other than three parts is a format error.
                    var tmpSplit = _etBirthDate.Text.Split('/');
                    if (tmpSplit.Length != 3)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append("\n");
                        }
                        sb.Append("Birth Date format invalid, MM/DD/YYYY");
                    }
                    else
                    {
                        // tmpHasInvalidData guards the DaysInMonth and date conversion below,
                        // which would throw for a month outside 1 to 12 or an unusable year, so
                        // they run only after all three parts passed their own checks.
                        bool tmpHasInvalidData = false;
                        if (!int.TryParse(tmpSplit[1], out tmpDay))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Birth Date has invalid day");
                            tmpHasInvalidData = true;
                        }
                        else
                        {
                            if (tmpDay < 1 || tmpDay > 31)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Birth Date has invalid day");
                                tmpHasInvalidData = true;
                            }
                        }
                        if (!int.TryParse(tmpSplit[0], out tmpMonth))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Birth Date has invalid month");
                            tmpHasInvalidData = true;
                        }
                        else
                        {
                            if (tmpMonth < 1 || tmpMonth > 12)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Birth Date has invalid month");
                                tmpHasInvalidData = true;
                            }
                        }
                        if (!int.TryParse(tmpSplit[2], out tmpYear))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Birth Date has invalid year");
                            tmpHasInvalidData = true;
                        }
                        else
                        {
                            // Years before 1900 or after the current year are rejected, which also
                            // keeps DaysInMonth within its allowed year range.
                            if (tmpYear < 1900 || tmpYear > DateTime.Now.Year)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Birth Date has invalid year");
                                tmpHasInvalidData = true;
                            }
                        }
                        // Catches days that fit 1 to 31 but not the month: 2/30/2001 passes the
                        // day check, yet DaysInMonth(2001, 2) is 28, so it is reported as an
                        // invalid day.
                        if (!tmpHasInvalidData && tmpDay > DateTime.DaysInMonth(tmpYear, tmpMonth))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Birth Date has invalid day");
                            tmpHasInvalidData = true;
                        }
                        if (!tmpHasInvalidData)
                        {
                            // The cutoff is the current moment minus 21 years; a birth date later
                            // than that fails, while one on or before that day passes because the
                            // parsed birth date has a midnight time.
                            var tmpValidDate = DateTime.Now.AddYears(-21);
                            // The parts are joined without padding, month 7, day 4, year 1990
                            // giving 1990-7-4, and parsed back into a DateTime for the comparison.
                            var tmpMyDate = Convert.ToDateTime(tmpYear.ToString() + "-" + tmpMonth.ToString() + "-" + tmpDay.ToString());
                            if (tmpMyDate > tmpValidDate)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Birth Date is less than 21 years old");
                            }
                        }        
                    }
                }
                else
                {
                    // Any text without a slash must be exactly eight characters; a shorter form
                    // such as 7041990 gets the format message.
                    if (_etBirthDate.Text.Length != 8)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append("\n");
                        }
                        sb.Append("Date of Birth format invalid, MM/DD/YYYY");
                    }
                    else
                    {
                        bool tmpHasInvalidData = false;
                        // Fixed positions: characters 0 and 1 are the month, 2 and 3 the day, 4 to
                        // 7 the year, so 07041990 gives month 7, day 4, year 1990.
                        if (!int.TryParse(_etBirthDate.Text.Substring(2, 2), out tmpDay))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Date of Birth has invalid day");
                            tmpHasInvalidData = true;
                        }
                        else
                        {
                            if (tmpDay < 1 || tmpDay > 31)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Date of Birth has invalid day");
                                tmpHasInvalidData = true;
                            }
                        }
                        if (!int.TryParse(_etBirthDate.Text.Substring(0, 2), out tmpMonth))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Date of Birth has invalid month");
                            tmpHasInvalidData = true;
                        }
                        else
                        {
                            if (tmpMonth < 1 || tmpMonth > 12)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Date of Birth has invalid month");
                                tmpHasInvalidData = true;
                            }
                        }
                        if (!int.TryParse(_etBirthDate.Text.Substring(4, 4), out tmpYear))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Date of Birth has invalid year");
                            tmpHasInvalidData = true;
                        }
                        else
                        {
                            if (tmpYear < 1900 || tmpYear > DateTime.Now.Year)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Date of Birth has invalid year");
                                tmpHasInvalidData = true;
                            }
                        }
                        if (!tmpHasInvalidData && tmpDay > DateTime.DaysInMonth(tmpYear, tmpMonth))
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append("\n");
                            }
                            sb.Append("Date of Birth has invalid day");
                            tmpHasInvalidData = true;
                        }
                        if (!tmpHasInvalidData)
                        {
                            var tmpValidDate = DateTime.Now.AddYears(-21);
                            var tmpMyDate = Convert.ToDateTime(tmpYear.ToString() + "-" + tmpMonth.ToString() + "-" + tmpDay.ToString());
                            if (tmpMyDate > tmpValidDate)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\n");
                                }
                                sb.Append("Date of Birth is less than 21 years old");
                            }
                        }
                    }
                }
            }
            // Email is optional; it is only checked when something was typed.
            if (!string.IsNullOrEmpty(_etEmail.Text))
            {
                try
                {
                    // The pattern is anchored only at the end, so the trimmed text is valid when
                    // it ends in a name part, @, a domain part, a dot and letters or digits; any
                    // exception while matching is treated as an invalid email.
                    var rgxEmail = new System.Text.RegularExpressions.Regex(@"([a-zA-Z0-9\—\–\-\\_\\.]+)@([a-zA-Z0-9\—\–\-\\_\\.]+)\.([a-zA-Z0-9]+)$");
                    if (!rgxEmail.IsMatch(_etEmail.Text.Trim()))
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append("\n");
                        }
                        sb.Append("Email is invalid");
                    }
                }
                catch
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("\n");
                    }
                    sb.Append("Email is invalid");
                }
            }

            // On any validation error submit becomes clickable again, and all gathered messages
            // are shown together in the name text view.
            if (sb.Length > 0)
            {
                FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Clickable = true;
                FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Invalidate();
                FindViewById<TextView>(Resource.Id.TextViewAgeVerifyResult).Visibility = ViewStates.Gone;
                FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Text = sb.ToString();
                FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Visibility = ViewStates.Visible;
            }
            else
            {
                // The lookup, the service call and the update run off the UI thread; failure paths
                // return to it through RunOnUiThread.
                await Task.Run(async () =>
                {

                    try
                    {
                        var tmpRequest = new LexisNexisInstantVerifyCYROTORRequest();
                        // Names, address, city, state, zip and email are trimmed and upper-cased;
                        // the phone and SSN digits are only trimmed.
                        tmpRequest.account_first_name = _etFirstName.Text.Trim().ToUpper();
                        tmpRequest.account_last_name = _etLastName.Text.Trim().ToUpper();
                        tmpRequest.account_address_street1 = _etAddress.Text.Trim().ToUpper();
                        tmpRequest.account_address_street2 = "";//can leave empty
                        tmpRequest.account_address_city = _etCity.Text.Trim().ToUpper();
                        tmpRequest.account_address_state = _etState.Text.Trim().ToUpper();
                        tmpRequest.account_address_zip = _etZipCode.Text.Trim().ToUpper();
                        tmpRequest.account_telephone = _etPhone.Text.Trim();
                        var tmpMyDate = Convert.ToDateTime(tmpYear.ToString() + "-" + tmpMonth.ToString() + "-" + tmpDay.ToString());
                        // The service takes the birth date as yyyyMMdd, e.g. 19900704.
                        tmpRequest.account_date_of_birth = tmpMyDate.ToString("yyyyMMdd");//YYYYMMDD
                        tmpRequest.account_email = _etEmail.Text.Trim().ToUpper();
                        tmpRequest.national_id_number = _etLast4Ssn.Text.Trim();
                        tmpRequest.national_id_type = "US_SSN4";

                        //check age verification table
                        CyrotorAgeVerificationCust tmpCyrotorAgeCust = new CyrotorAgeVerificationCust();
                        // Unlike the lookup in LoadActivityContent, no card or customer id is set
                        // here; the key is the typed names, city and birth date.
                        tmpCyrotorAgeCust.cyrotor_age_verification_cust_id = 0;
                        tmpCyrotorAgeCust.first_name = tmpRequest.account_first_name;
                        tmpCyrotorAgeCust.last_name = tmpRequest.account_last_name;
                        tmpCyrotorAgeCust.city = tmpRequest.account_address_city;
                        // The yyyyMMdd string is cut back into yyyy-MM-dd, so 19900704 becomes
                        // 1990-07-04.
                        tmpCyrotorAgeCust.birth_date = tmpRequest.account_date_of_birth.Substring(0, 4) + "-" + tmpRequest.account_date_of_birth.Substring(4, 2) + "-" + tmpRequest.account_date_of_birth.Substring(6, 2);

                        // When no row is found these keep their defaults, so a later pass is
                        // recorded with record, card and customer ids of 0 and an empty card
                        // number.
                        int tmpCurrentCyrotorAgeVerificationStatus = 0;
                        string tmpUserLexId = "";
                        string tmpUserCardNum = "";
                        string tmpUserCardId = "0";
                        string tmpUserCustId = "0";
                        string tmpUserCyrotorAgeId = "0";
                        // ConfigureAwait(false) keeps the continuation on a pool thread instead of
                        // returning to the UI thread.
                        DataTable tmpFoundData = await SharedClient.SelectCyrotorAgeVerificationCustByModel(tmpCyrotorAgeCust).ConfigureAwait(false);
                        if (tmpFoundData != null && tmpFoundData.Rows.Count > 0)
                        {
                            tmpUserLexId = tmpFoundData.Rows[0]["lex_id"].ToString();
                            tmpUserCardNum = tmpFoundData.Rows[0]["card_num"].ToString();
                            tmpUserCardId = tmpFoundData.Rows[0]["card_id"].ToString();
                            tmpUserCustId = tmpFoundData.Rows[0]["cust_id"].ToString();
                            var tmpUserAccountId = tmpFoundData.Rows[0]["account_id"].ToString();
                            tmpUserCyrotorAgeId = tmpFoundData.Rows[0]["cyrotor_age_verification_cust_id"].ToString();
                            tmpCurrentCyrotorAgeVerificationStatus = Convert.ToInt32(tmpFoundData.Rows[0]["age_verification_status"]);
                        }
                        // A record that already passed skips the LexisNexis call and opens the
                        // external site with the stored lex id and card number.
                        if (tmpCurrentCyrotorAgeVerificationStatus > 0)
                        {
                            //link to cyrotor age verification site with card num, lex id
                            string tmpUrl = LoadedData.ExternalMobileUrl;
                            if (!tmpUrl.EndsWith("/"))
                            {
                                tmpUrl += "/";
                            }
                            tmpUrl += "?lexid=" + tmpUserLexId + "&loyaltyid=" + tmpUserCardNum;
                            var uri = Android.Net.Uri.Parse(tmpUrl);
                            using (var intent = new Intent(Intent.ActionView, uri)) 
                            {
                                intent.AddFlags(ActivityFlags.ClearTop).AddFlags(ActivityFlags.NewTask);
                                StartActivity(intent);
                            }
                        }
                        else
                        {
                            //lexisnexis validation
                            var tmpResult = await SharedLexisNexisClient.InstantVerifyCYROTORProduction(tmpRequest).ConfigureAwait(false);
                            // A non-null LexID means the service identified the person. If it is
                            // null, the user gets the unexpected-error message, not the
                            // unable-to-verify one. Only the status of Products[1] decides a pass,
                            // and any value other than pass leads to FailedVerification.
                            if (tmpResult.integration_hub_results._a0v1amvr_CYROTOR.InstantID.tps_vendor_raw_response.Status.LexID != null)
                            {
                                tmpUserLexId = tmpResult.integration_hub_results._a0v1amvr_CYROTOR.InstantID.tps_vendor_raw_response.Status.LexID;
                                if (tmpResult.integration_hub_results._a0v1amvr_CYROTOR.InstantID.tps_vendor_raw_response.Products[1].ProductStatus == "pass")
                                {
                                    //update age verification record with age_verification_status
                                    CyrotorAgeVerificationCust tmpCust = new CyrotorAgeVerificationCust();
                                    // The update reuses the ids and card number from the lookup
                                    // row, sets status 1, and fills the rest from the upper-cased
                                    // request values and the shared account id.
                                    tmpCust.cyrotor_age_verification_cust_id = Convert.ToInt32(tmpUserCyrotorAgeId);
                                    tmpCust.card_id = Convert.ToInt32(tmpUserCardId);
                                    tmpCust.cust_id = Convert.ToInt32(tmpUserCustId);
                                    tmpCust.card_num = tmpUserCardNum;
                                    tmpCust.lex_id = tmpUserLexId;
                                    tmpCust.age_verification_status = 1;//pass
                                    tmpCust.first_name = tmpRequest.account_first_name;
                                    tmpCust.last_name = tmpRequest.account_last_name;
                                    tmpCust.address = tmpRequest.account_address_street1;
                                    tmpCust.city = tmpRequest.account_address_city;
                                    tmpCust.state = tmpRequest.account_address_state;
                                    tmpCust.zip = tmpRequest.account_address_zip;
                                    tmpCust.email_addr = tmpRequest.account_email;
                                    tmpCust.birth_date = tmpRequest.account_date_of_birth.Substring(0, 4) + "-" + tmpRequest.account_date_of_birth.Substring(4, 2) + "-" + tmpRequest.account_date_of_birth.Substring(6, 2);
                                    tmpCust.phone = tmpRequest.account_telephone;
                                    tmpCust.rbds_code = LoadedData.CyrotorDppRbdsCode;
                                    tmpCust.insert_user = "MobileApp";
                                    tmpCust.last_modified_user = "MobileApp";
                                    tmpCust.account_id = StaticUtilities.StaticAccountIdInt;
                                    // Awaited before the site is opened, so if the update throws,
                                    // the catch below shows the error and the site is not opened.
                                    await SharedClient.UpdateCyrotorAgeVerificationCustByModel(tmpCust).ConfigureAwait(false);


                                    //link to cyrotor age verification site with card num, lex id
                                    string tmpUrl = LoadedData.ExternalMobileUrl;
                                    if (!tmpUrl.EndsWith("/"))
                                    {
                                        tmpUrl += "/";
                                    }
                                    tmpUrl += "?lexid=" + tmpUserLexId + "&loyaltyid=" + tmpUserCardNum;
                                    var uri = Android.Net.Uri.Parse(tmpUrl);
                                    using (var intent = new Intent(Intent.ActionView, uri)) 
                                    {
                                        intent.AddFlags(ActivityFlags.ClearTop).AddFlags(ActivityFlags.NewTask);
                                        StartActivity(intent);
                                    }
                                }
                                else
                                {
                                    FailedVerification();
                                }
                            }
                            else
                            {
                                FailedSubmission();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception in building the request, the lookup, the service call or
                        // the update ends here, including a null along the nested result path or a
                        // missing Products[1] entry.
                        FailedSubmission();
                    }

                });
            }            
        }

        private void FailedVerification()
        {
            // Called from the background task, so the view changes are posted to the UI thread.
            RunOnUiThread(FailedVerificationUIThread);
        }

        private void FailedVerificationUIThread()
        {
            // Submit becomes clickable again so the user can correct the details and retry.
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Clickable = true;
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Invalidate();
            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyResult).Visibility = ViewStates.Gone;
            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Text = "Unable to verify with information provided.";
            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Visibility = ViewStates.Visible;
        }

        private void FailedSubmission()
        {
            RunOnUiThread(FailedSubmissionUIThread);
        }

        /// <summary>
        /// Submit is left unclickable here; only ClearFormFields, through the Clear button, makes
        /// it clickable again.
        /// </summary>
        private void FailedSubmissionUIThread()
        {
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Clickable = false;
            FindViewById<Button>(Resource.Id.ButtonAgeVerifySubmit).Invalidate();
            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyResult).Visibility = ViewStates.Gone;
            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Text = "Unexpected error occurred." + "\n" + "Please try again later.";
            FindViewById<TextView>(Resource.Id.TextViewAgeVerifyName).Visibility = ViewStates.Visible;
        }

        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            // Cancel also lands here, so InSubMenu is cleared on every back path before the base
            // behaviour runs.
            base.OnBackPressed();
        }
    }
}
