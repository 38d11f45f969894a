/*
 * Collects a customer's name, address, phone, birth date and email on a two-page form, checks them
 * on the device, and asks an identity service to confirm age and identity before saving a record
 * with status 1 and opening the consent screen. On load, a signed-in user's stored record is
 * fetched, and its eaiv_status either prefills page one or jumps to the consent, quiz or verified
 * screen. Page one's submit first looks up an existing record and calls the service only when none
 * has a positive status. Partial results move to page two, which retries with the last four SSN
 * digits or up to two other addresses. Service calls and saves run inside Task.Run, and the view
 * changes made from there go through RunOnUiThread wrappers.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;
using Android.Widget;
using Android.App;
using Android.Views;
using TemplateApp.Utilities;
using TemplateApp.Models;
using Android.Graphics;
using Newtonsoft.Json;
using TemplateApp.WebClients;
using System.Data;
using TemplateApp.SqliteRepositories;
using Xamarin.Essentials;
using Java.Interop;

namespace TemplateApp
{
    /// <summary>
    /// Registered as a portrait-only activity whose up-navigation parent is MainActivity. It
    /// derives from NeedsInternetActivity, whose LoadActivityContent hook is overridden below to
    /// build the whole screen.
    /// </summary>
    [Activity(Label = "AgeVerifyActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AgeVerifyActivity : NeedsInternetActivity
    {
        /// <summary>
        /// Page-one inputs. Each stays null until ClearFormFields binds it, so
        /// FillFormWithCardMemberUser and both submit methods need LoadActivityContent to have
        /// called ClearFormFields first, which it does on every branch.
        /// </summary>
        private EditText _etFirstName;
        private EditText _etLastName;
        private EditText _etAddress;
        private EditText _etCity;
        private EditText _etState;
        private EditText _etZipCode;
        private EditText _etPhone;
        /// <summary>
        /// Accepts either MM/DD/YYYY with slashes or eight digits read as MMDDYYYY. Both submit
        /// methods parse this field again from its text, so any new format has to be handled in all
        /// of those parsing blocks.
        /// </summary>
        private EditText _etBirthDate;
        private EditText _etEmail;

        /// <summary>
        /// Title text passed to the base activity through this override.
        /// </summary>
        protected override string PageTitle => "AGE VERIFY";

        /// <summary>
        /// Adds nothing to the base. The views and handlers are set up in LoadActivityContent
        /// instead.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Likewise defers entirely to the base behaviour.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Builds the screen, wires both pages' buttons and, for a signed-in user, routes on the
        /// stored record's eaiv_status. The decrypted card and customer ids must be numeric text
        /// for Convert.ToInt32 to accept them. The fields are bound before the await so a submit
        /// during the lookup finds them set.
        /// </summary>
        protected override async void LoadActivityContent()
        {
            SetContentView(Resource.Layout.age_verify_layout);
            TemplateApp.Utilities.StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);
            ImageView ivBtnDrawerMenu = FindViewById<ImageView>(Resource.Id.ivBtnDrawerMenu);
            // Invisible rather than Gone, so the drawer button keeps its layout space while it
            // cannot be seen or tapped.
            ivBtnDrawerMenu.Visibility = ViewStates.Invisible;
            LinearLayout agePageOneFormLayout = FindViewById<LinearLayout>(Resource.Id.liAgeVerifyPageOneFormBox);
            // SetPadding takes raw pixels in left, top, right, bottom order, so the visible
            // spacing varies with screen density.
            agePageOneFormLayout.SetPadding(20, 30, 35, 20);
            Button btnAgeVerifySubmit = FindViewById<Button>(Resource.Id.btnAgeVerifySubmit);
            // Page one's three buttons. Submit runs validation and the lookup, cancel goes back,
            // and clear empties the form and also re-enables submit.
            btnAgeVerifySubmit.Click += ButtonClickedAgeVerifySubmit;
            Button btnAgeVerifyCancel = FindViewById<Button>(Resource.Id.btnAgeVerifyCancel);
            btnAgeVerifyCancel.Click += ButtonClickedAgeVerifyCancel;
            Button btnAgeVerifyClear = FindViewById<Button>(Resource.Id.btnAgeVerifyClear);
            btnAgeVerifyClear.Click += ButtonClickedAgeVerifyClear;

            //Second Page
            Button btnAgeVerifyTwoSubmit = FindViewById<Button>(Resource.Id.btnAgeVerifyTwoSubmit);
            btnAgeVerifyTwoSubmit.Click += ButtonClickedAgeVerifyTwoSubmit;
            Button btnAgeVerifyTwoCancel = FindViewById<Button>(Resource.Id.btnAgeVerifyTwoCancel);
            // Both pages share one cancel handler, so cancelling on page two leaves the activity
            // rather than returning to page one.
            btnAgeVerifyTwoCancel.Click += ButtonClickedAgeVerifyCancel;
            Button btnAgeVerifyTwoClear = FindViewById<Button>(Resource.Id.btnAgeVerifyTwoClear);
            btnAgeVerifyTwoClear.Click += ButtonClickedAgeVerifyTwoClear;

            // Both page-one status lines start hidden. Submit shows the processing line, and
            // failed validation or a failed service result shows the error line.
            TextView tvAgeVerifyError = FindViewById<TextView>(Resource.Id.tvAgeVerifyErrorMessage);
            tvAgeVerifyError.Visibility = ViewStates.Gone;
            TextView tvAgeVerifyProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyProcessing);
            tvAgeVerifyProcessing.Visibility = ViewStates.Gone;

            // Page one starts visible and page two hidden. Only ResetSecondaryForm switches to
            // page two, and nothing in this class switches back.
            ScrollView svAgeVerifyPageOne = FindViewById<ScrollView>(Resource.Id.svAgeVerifyPageOne);
            svAgeVerifyPageOne.Visibility = ViewStates.Visible;
            ScrollView svAgeVerifyPageTwo = FindViewById<ScrollView>(Resource.Id.svAgeVerifyPageTwo);
            svAgeVerifyPageTwo.Visibility = ViewStates.Gone;

            // The spinner toggles page two between the SSN box and the manual address box. Its
            // current text also decides which verification path page two's submit takes.
            Spinner spinner = FindViewById<Spinner>(Resource.Id.spinner);
            spinner.ItemSelected += Spinner_ItemSelected;

            // A signed-in user's stored ids are used to ask the server for an existing record.
            // Anyone else just gets an empty page one.
            if (StaticUtilities.UserSignedIn)
            {
                CardMemberUser loggedInUser = StaticUtilities.GetUserAccountInformation();
                // Card and customer ids are kept encrypted in the device-spec store under these
                // keys and are decrypted before they are converted.
                string userLoginCardId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId").KeyValue);
                string userLoginCustId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCustId").KeyValue);
                // The lookup model carries the login ids plus last name, state and phone from the
                // account. Which of these the server matches on is decided inside
                // SelectTalrizoEAIVCustByModel.
                TalrizoEAIVCust requestTalrizoEAIVCust = new TalrizoEAIVCust();
                requestTalrizoEAIVCust.card_id = Convert.ToInt32(userLoginCardId);
                requestTalrizoEAIVCust.cust_id = Convert.ToInt32(userLoginCustId);
                requestTalrizoEAIVCust.last_name = loggedInUser.LastName;
                requestTalrizoEAIVCust.state = loggedInUser.State;
                requestTalrizoEAIVCust.phone = loggedInUser.PhoneNumber;
                // The fields are bound before the server is asked, as the form can be submitted
                // while it answers. A null table or no rows is treated as "never verified" and the
                // form is prefilled.
                ClearFormFields();
                // Awaited without ConfigureAwait, so the code after it resumes on the UI thread
                // and can touch views and start activities directly, unlike the submit paths that
                // run inside Task.Run.
                DataTable talrizoEAIVTable = await SharedClient.SelectTalrizoEAIVCustByModel(requestTalrizoEAIVCust);
                if (talrizoEAIVTable != null)
                {
                    // Only the first row is read. Any further rows the lookup returns are ignored.
                    if (talrizoEAIVTable.Rows.Count > 0)
                    {
                        // Convert.ToInt32 needs eaiv_status and talrizo_eaiv_cust_id to hold
                        // numeric values. A DBNull in either cell makes the conversion throw.
                        requestTalrizoEAIVCust.eaiv_status = Convert.ToInt32(talrizoEAIVTable.Rows[0]["eaiv_status"]);
                        requestTalrizoEAIVCust.talrizo_eaiv_cust_id = Convert.ToInt32(talrizoEAIVTable.Rows[0]["talrizo_eaiv_cust_id"]);
                        requestTalrizoEAIVCust.card_num = talrizoEAIVTable.Rows[0]["card_num"].ToString();
                        requestTalrizoEAIVCust.lex_id = talrizoEAIVTable.Rows[0]["lex_id"].ToString();
                        requestTalrizoEAIVCust.first_name = talrizoEAIVTable.Rows[0]["first_name"].ToString();
                        requestTalrizoEAIVCust.last_name = talrizoEAIVTable.Rows[0]["last_name"].ToString();
                        requestTalrizoEAIVCust.address = talrizoEAIVTable.Rows[0]["address"].ToString();
                        requestTalrizoEAIVCust.city = talrizoEAIVTable.Rows[0]["city"].ToString();
                        requestTalrizoEAIVCust.state = talrizoEAIVTable.Rows[0]["state"].ToString();
                        requestTalrizoEAIVCust.zip = talrizoEAIVTable.Rows[0]["zip"].ToString();
                        requestTalrizoEAIVCust.email = talrizoEAIVTable.Rows[0]["email_addr"].ToString();
                        // birth_date is reformatted to yyyyMMdd, so a stored 1990-02-05 is cached
                        // as 19900205. The save paths instead cache the dashed form.
                        requestTalrizoEAIVCust.dob = Convert.ToDateTime(talrizoEAIVTable.Rows[0]["birth_date"]).ToString("yyyyMMdd");
                        requestTalrizoEAIVCust.phone = talrizoEAIVTable.Rows[0]["phone"].ToString();
                        // The tobacco responses are carried into the cache so that a later save
                        // can send them back unchanged.
                        requestTalrizoEAIVCust.tobaccoResponses = talrizoEAIVTable.Rows[0]["tobacco_responses"].ToString();
                        // The found record is cached locally, as on submit, so consent and the
                        // quiz read its ids and details.
                        StaticUtilities.UpdateUserEAIVInformation(requestTalrizoEAIVCust);
                        // Routes on the stored status. 0 prefills page one, 1 opens consent, 2 the
                        // identity quiz and 3 the verified screen. Any other value matches no case
                        // and leaves the cleared page one on screen.
                        switch (requestTalrizoEAIVCust.eaiv_status)
                        {
                            case 0:
                                // Status 0 is handled like having no record: the account's details
                                // prefill page one.
                                ClearFormFields();
                                FillFormWithCardMemberUser(loggedInUser);
                                break;
                            case 1:
                                // ClearTop with SingleTop reuses the target if it is already in
                                // the task and removes the activities above it, rather than
                                // stacking another copy.
                                Intent certifyPage = new Intent(this, typeof(CertifyConsent));
                                certifyPage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                StartActivity(certifyPage);
                                break;
                            case 2:
                                Intent idQuizPage = new Intent(this, typeof(IdentityQuiz));
                                idQuizPage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                StartActivity(idQuizPage);
                                break;
                            case 3:
                                Intent idVerified = new Intent(this, typeof(AgeIdentityVerified));
                                idVerified.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                StartActivity(idVerified);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // An empty result table falls back to the account details, as for status
                        // 0.
                        ClearFormFields();
                        FillFormWithCardMemberUser(loggedInUser);
                    }
                }
                else
                {
                    // A null result is handled the same way, so the user can still fill in and
                    // submit the form.
                    ClearFormFields();
                    FillFormWithCardMemberUser(loggedInUser);
                }
            }
            else
            {
                // Not signed in: the fields are bound and emptied, with nothing to prefill.
                ClearFormFields();
            }
        }

        /// <summary>
        /// Each selection, whether by the user or after SetSelection changes it, shows exactly one
        /// of the SSN box and the manual address box. Any entry other than the SSN one shows the
        /// address box.
        /// </summary>
        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The match is on the item's display text, and page two's submit compares the same
            // literal. Renaming that spinner entry changes which branch both of them take.
            string selectedItemName = ((Spinner)sender).GetItemAtPosition(e.Position).ToString();
            if (selectedItemName == "Last 4 SSN")
            {
                FindViewById<LinearLayout>(Resource.Id.llSsn4Box).Visibility = ViewStates.Visible;
                FindViewById<LinearLayout>(Resource.Id.liAgeVerifyAddress1ManualEntryBox).Visibility = ViewStates.Gone;
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.llSsn4Box).Visibility = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.liAgeVerifyAddress1ManualEntryBox).Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Copies the account details into page one. Null or empty values are skipped, so they do
        /// not overwrite what is there. The birth date is never filled and is left for the user to
        /// type.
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
                // A zip longer than five characters is cut to its first five, so 12345-6789
                // becomes 12345. This matches the exactly-five-character check on submit.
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
        /// Switches to page two and hides every fallback option, then clears all fallback inputs
        /// and messages and turns page two's submit back on. The callers then reveal only the
        /// option that applies.
        /// </summary>
        private void ResetSecondaryForm()
        {
            // Page one is hidden here and no method shows it again, so page two's cancel is the
            // only way off this page.
            ScrollView svAgeVerifyPageOne = FindViewById<ScrollView>(Resource.Id.svAgeVerifyPageOne);
            svAgeVerifyPageOne.Visibility = ViewStates.Gone;
            ScrollView svAgeVerifyPageTwo = FindViewById<ScrollView>(Resource.Id.svAgeVerifyPageTwo);
            svAgeVerifyPageTwo.Visibility = ViewStates.Visible;
            TextView tvSecondaryAddressOption = FindViewById<TextView>(Resource.Id.tvSecondaryAddressOption);
            tvSecondaryAddressOption.Visibility = ViewStates.Gone;
            TextView tvSsn4LastOption = FindViewById<TextView>(Resource.Id.tvSsn4LastOption);
            tvSsn4LastOption.Visibility = ViewStates.Gone;
            TextView tvSsn4First = FindViewById<TextView>(Resource.Id.tvSsn4First);
            tvSsn4First.Visibility = ViewStates.Gone;
            // Both the spinner's container and the spinner are hidden.
            // ShowSecondaryOptionsUIThread shows them again, while the two single-option methods
            // keep them hidden.
            RelativeLayout llSpinner = FindViewById<RelativeLayout>(Resource.Id.llSpinner);
            llSpinner.Visibility = ViewStates.Gone;
            Spinner spinner = FindViewById<Spinner>(Resource.Id.spinner);
            spinner.Visibility = ViewStates.Gone;
            LinearLayout llSsn4Box = FindViewById<LinearLayout>(Resource.Id.llSsn4Box);
            llSsn4Box.Visibility = ViewStates.Gone;
            LinearLayout llAgeVerifyAddress1ManualEntryBox = FindViewById<LinearLayout>(Resource.Id.liAgeVerifyAddress1ManualEntryBox);
            llAgeVerifyAddress1ManualEntryBox.Visibility = ViewStates.Gone;
            // Inputs from any earlier page-two attempt are wiped, so a newly offered option starts
            // from blank fields.
            EditText etAgeVerifySsn4 = FindViewById<EditText>(Resource.Id.etAgeVerifySsn4);
            etAgeVerifySsn4.Text = "";
            EditText etAgeVerifyAddress1 = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1);
            etAgeVerifyAddress1.Text = "";
            EditText etAgeVerifyAddress1City = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1City);
            etAgeVerifyAddress1City.Text = "";
            EditText etAgeVerifyAddress1State = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1State);
            etAgeVerifyAddress1State.Text = "";
            EditText etAgeVerifyAddress1Zipcode = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1Zipcode);
            etAgeVerifyAddress1Zipcode.Text = "";
            EditText etAgeVerifyAddress2 = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2);
            etAgeVerifyAddress2.Text = "";
            EditText etAgeVerifyAddress2City = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2City);
            etAgeVerifyAddress2City.Text = "";
            EditText etAgeVerifyAddress2State = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2State);
            etAgeVerifyAddress2State.Text = "";
            EditText etAgeVerifyAddress2Zipcode = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2Zipcode);
            etAgeVerifyAddress2Zipcode.Text = "";
            TextView tvAgeVerifyTwoErrorMessage = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoErrorMessage);
            tvAgeVerifyTwoErrorMessage.Text = "";
            tvAgeVerifyTwoErrorMessage.Visibility = ViewStates.Gone;
            TextView tvAgeVerifyTwoProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoProcessing);
            tvAgeVerifyTwoProcessing.Visibility = ViewStates.Gone;
            // Page two's submit may have been left unclickable by an earlier failed submission.
            // Re-enabling it here lets the newly shown option be submitted.
            Button btnAgeVerifyTwoSubmit = FindViewById<Button>(Resource.Id.btnAgeVerifyTwoSubmit);
            btnAgeVerifyTwoSubmit.Clickable = true;
            btnAgeVerifyTwoSubmit.Invalidate();
        }

        /// <summary>
        /// Binds each page-one EditText on first use, then empties all of them and resets page
        /// one's submit, processing and error views. Later calls only re-empty, because fields
        /// already bound are not looked up again. Every entry into the form calls this first, which
        /// keeps the _et fields non-null.
        /// </summary>
        private void ClearFormFields()
        {
            if (_etFirstName == null)
            {
                _etFirstName = FindViewById<EditText>(Resource.Id.etAgeVerifyFirstName);
            }
            if (_etLastName == null)
            {
                _etLastName = FindViewById<EditText>(Resource.Id.etAgeVerifyLastName);
            }
            if (_etAddress == null)
            {
                _etAddress = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress);
            }
            if (_etCity == null)
            {
                _etCity = FindViewById<EditText>(Resource.Id.etAgeVerifyCity);
            }
            if (_etState == null)
            {
                _etState = FindViewById<EditText>(Resource.Id.etAgeVerifyState);
            }
            if (_etZipCode == null)
            {
                _etZipCode = FindViewById<EditText>(Resource.Id.etAgeVerifyZipCode);
            }
            if (_etPhone == null)
            {
                _etPhone = FindViewById<EditText>(Resource.Id.etAgeVerifyPhone);
            }
            if (_etBirthDate == null)
            {
                _etBirthDate = FindViewById<EditText>(Resource.Id.etAgeVerifyBirthDate);
            }
            if (_etEmail == null)
            {
                _etEmail = FindViewById<EditText>(Resource.Id.etAgeVerifyEmail);
            }
            // The birth date is emptied along with the rest, and FillFormWithCardMemberUser never
            // refills it.
            _etFirstName.Text = "";
            _etLastName.Text = "";
            _etAddress.Text = "";
            _etCity.Text = "";
            _etState.Text = "";
            _etZipCode.Text = "";
            _etPhone.Text = "";
            _etBirthDate.Text = "";
            _etEmail.Text = "";
            // Re-enabling submit here is what lets the clear button recover page one after
            // FailedSubmissionUIThread leaves submit unclickable.
            Button btnAgeVerifySubmit = FindViewById<Button>(Resource.Id.btnAgeVerifySubmit);
            btnAgeVerifySubmit.Clickable = true;
            btnAgeVerifySubmit.Invalidate();
            TextView tvAgeVerifyProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyProcessing);
            tvAgeVerifyProcessing.Visibility = ViewStates.Gone;
            TextView tvAgeVerifyError = FindViewById<TextView>(Resource.Id.tvAgeVerifyErrorMessage);
            tvAgeVerifyError.Text = "";
            tvAgeVerifyError.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The click handlers only forward. All the work is in the submit methods and
        /// ClearFormFields.
        /// </summary>
        private void ButtonClickedAgeVerifySubmit(object sender, EventArgs e)
        {
            SubmitAgeVerifyInformation();
        }

        /// <summary>
        /// Goes through OnBackPressed so InSubMenu is reset the same way as for a hardware back
        /// press.
        /// </summary>
        private void ButtonClickedAgeVerifyCancel(object sender, EventArgs e)
        {
            this.OnBackPressed();
        }

        private void ButtonClickedAgeVerifyClear(object sender, EventArgs e)
        {
            ClearFormFields();
        }

        private void ButtonClickedAgeVerifyTwoSubmit(object sender, EventArgs e)
        {
            SubmitAgeVerifyTwoInformation();
        }

        /// <summary>
        /// Validates page two for the option the spinner shows, then calls the service off the UI
        /// thread and acts on its result. Name, phone, email and birth date, and on the SSN path
        /// also the address, are reused from page one. SubmitAgeVerifyInformation already validated
        /// them, and its checks are not repeated here.
        /// </summary>
        private async void SubmitAgeVerifyTwoInformation()
        {
            StringBuilder sbErrorMessage = new StringBuilder();
            Button btnAgeVerifyTwoSubmit = FindViewById<Button>(Resource.Id.btnAgeVerifyTwoSubmit);
            // Submit is made unclickable first, so taps are not taken as new submissions while
            // this one is validating or waiting on the service.
            btnAgeVerifyTwoSubmit.Clickable = false;
            btnAgeVerifyTwoSubmit.Invalidate();
            TextView tvAgeVerifyTwoErrorMessage = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoErrorMessage);
            tvAgeVerifyTwoErrorMessage.Text = "";
            tvAgeVerifyTwoErrorMessage.Visibility = ViewStates.Gone;
            TextView tvAgeVerifyTwoProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoProcessing);
            tvAgeVerifyTwoProcessing.Visibility = ViewStates.Visible;
            Spinner spinner = FindViewById<Spinner>(Resource.Id.spinner);
            EditText etAgeVerifySsn4 = FindViewById<EditText>(Resource.Id.etAgeVerifySsn4);
            EditText etAgeVerifyAddress1 = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1);
            EditText etAgeVerifyAddress1City = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1City);
            EditText etAgeVerifyAddress1State = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1State);
            EditText etAgeVerifyAddress1Zipcode = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1Zipcode);
            EditText etAgeVerifyAddress2 = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2);
            EditText etAgeVerifyAddress2City = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2City);
            EditText etAgeVerifyAddress2State = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2State);
            EditText etAgeVerifyAddress2Zipcode = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2Zipcode);
            // SelectedItem is read on the UI thread before Task.Run, and the background lambda
            // captures this string rather than reading the spinner.
            string selectedItemName = spinner.SelectedItem.ToString();
            if (selectedItemName == "Last 4 SSN")
            {
                // On the SSN path only the trimmed length is checked, and it must be exactly four
                // characters.
                if (string.IsNullOrEmpty(etAgeVerifySsn4.Text) || etAgeVerifySsn4.Text.Trim().Length != 4)
                {
                    sbErrorMessage.Append("Last 4 SSN is required");
                }
            }
            else
            {
                // Address path: the first address needs a street, a city, a two-character state
                // and a five-character zip. Each missing or malformed value adds its own line.
                if (string.IsNullOrEmpty(etAgeVerifyAddress1.Text))
                {
                    if (sbErrorMessage.Length > 0)
                    {
                        sbErrorMessage.Append("\n");
                    }
                    sbErrorMessage.Append("Address is required");
                }
                if (string.IsNullOrEmpty(etAgeVerifyAddress1City.Text))
                {
                    if (sbErrorMessage.Length > 0)
                    {
                        sbErrorMessage.Append("\n");
                    }
                    sbErrorMessage.Append("City is required");
                }
                if (string.IsNullOrEmpty(etAgeVerifyAddress1State.Text) || etAgeVerifyAddress1State.Text.Length != 2)
                {
                    if (sbErrorMessage.Length > 0)
                    {
                        sbErrorMessage.Append("\n");
                    }
                    sbErrorMessage.Append("State is required");
                }
                if (string.IsNullOrEmpty(etAgeVerifyAddress1Zipcode.Text) || etAgeVerifyAddress1Zipcode.Text.Length != 5)
                {
                    if (sbErrorMessage.Length > 0)
                    {
                        sbErrorMessage.Append("\n");
                    }
                    sbErrorMessage.Append("Zip Code is required");
                }
                // The second address is optional. Its city, two-character state and five-character
                // zip become required only once its street has text.
                if (!string.IsNullOrEmpty(etAgeVerifyAddress2.Text))
                {
                    if (string.IsNullOrEmpty(etAgeVerifyAddress2City.Text))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Second City is required");
                    }
                    if (string.IsNullOrEmpty(etAgeVerifyAddress2State.Text) || etAgeVerifyAddress2State.Text.Length != 2)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Second State is required");
                    }
                    if (string.IsNullOrEmpty(etAgeVerifyAddress2Zipcode.Text) || etAgeVerifyAddress2Zipcode.Text.Length != 5)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Second Zip Code is required");
                    }
                }
            }
            // Any error re-enables submit and shows all messages joined by newlines. For example,
            // an empty city and a three-letter state give two lines.
            if (sbErrorMessage.Length > 0)
            {
                btnAgeVerifyTwoSubmit.Clickable = true;
                btnAgeVerifyTwoSubmit.Invalidate();
                tvAgeVerifyTwoErrorMessage.Text = sbErrorMessage.ToString();
                tvAgeVerifyTwoErrorMessage.Visibility = ViewStates.Visible;
                tvAgeVerifyTwoProcessing.Visibility = ViewStates.Gone;
            }
            else
            {
                // The try wraps the await, so an exception thrown anywhere inside Task.Run
                // surfaces here. It is reported through FailedSubmissionTwo, which shows the
                // generic error message.
                try
                {
                    // Task.Run keeps the blocking service calls and the save off the UI thread.
                    // The page-one EditText values are read from this background thread.
                    await Task.Run(async () =>
                    {
                        // The birth parts are parsed again from the page-one field. The TryParse
                        // results are not checked because page one's submit only gets here after
                        // accepting the date.
                        int birthMon = 0;
                        int birthDay = 0;
                        int birthYear = 0;
                        if (selectedItemName == "Last 4 SSN")
                        {
                            LexisNexisInstantVerifySsn4Request instantVerifyRequest = new LexisNexisInstantVerifySsn4Request();
                            instantVerifyRequest.national_id_number = etAgeVerifySsn4.Text;
                            instantVerifyRequest.national_id_type = "US_SSN4";
                            instantVerifyRequest.account_first_name = _etFirstName.Text.ToUpper();
                            instantVerifyRequest.account_last_name = _etLastName.Text.ToUpper();
                            instantVerifyRequest.account_address_street1 = _etAddress.Text.ToUpper();
                            instantVerifyRequest.account_address_street2 = "";
                            instantVerifyRequest.account_address_city = _etCity.Text.ToUpper();
                            instantVerifyRequest.account_address_state = _etState.Text.ToUpper();
                            instantVerifyRequest.account_address_zip = _etZipCode.Text.ToUpper();
                            instantVerifyRequest.account_telephone = _etPhone.Text.ToUpper();
                            DateTime birthDate;
                            // Two birth formats are accepted. Text with slashes is split as month,
                            // day, year. Otherwise the text is cut by position as MMDDYYYY, so
                            // 02051990 gives month 2, day 5, year 1990.
                            if (_etBirthDate.Text.Contains("/"))
                            {
                                string[] birthDateSplit = _etBirthDate.Text.Split('/');
                                Int32.TryParse(birthDateSplit[1], out birthDay);
                                Int32.TryParse(birthDateSplit[0], out birthMon);
                                Int32.TryParse(birthDateSplit[2], out birthYear);
                            }
                            else
                            {
                                Int32.TryParse(_etBirthDate.Text.Substring(2, 2), out birthDay);
                                Int32.TryParse(_etBirthDate.Text.Substring(0, 2), out birthMon);
                                Int32.TryParse(_etBirthDate.Text.Substring(4, 4), out birthYear);
                            }
                            // The parts are joined as year-month-day text and parsed back, so
                            // 1990, 2 and 5 become 1990-2-5. They are then formatted as 19900205
                            // for the request.
                            birthDate = Convert.ToDateTime(birthYear.ToString() + "-" + birthMon.ToString() + "-" + birthDay.ToString());
                            instantVerifyRequest.account_date_of_birth = birthDate.ToString("yyyyMMdd");
                            instantVerifyRequest.account_email = _etEmail.Text.ToUpper();
 
                            // InstantVerifySsn4 blocks on the service call, which is why it is
                            // only called inside this Task.Run.
                            InternalInstantVerifyResponse internalInstantVerifyResponse = InstantVerifySsn4(instantVerifyRequest);
                            // Three outcomes. All five primary checks plus the SSN name match save
                            // the record and move on. The five checks without the name match offer
                            // only the address option. Anything else shows the cannot-verify
                            // message with submit re-enabled.
                            if (internalInstantVerifyResponse.PrimaryFiveVerified && internalInstantVerifyResponse.Ssn4FullNameMatch)
                            {
                                int currentEAIVId = 0;
                                int userCardId = 0;
                                int userCustomerId = 0;
                                string memberCardNum = "";
                                string storedEAIVCardNum = "";
                                string tobaccoResponses = "";
                                string storedEAIVId = "";
                                string storedEAIVCardId = "";
                                string storedEAIVCustId = "";
                                // Start values come from the device-spec cache that
                                // UpdateUserEAIVInformation fills after a lookup or save. Without
                                // a cached record id, the id, card id, customer id and card number
                                // stay 0 or empty.
                                TalrizoEAIVCust targetTalrizoEAIVCust = new TalrizoEAIVCust();
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVId", out storedEAIVId);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardId", out storedEAIVCardId);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCustId", out storedEAIVCustId);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardNum", out storedEAIVCardNum);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVTobaccoResponses", out tobaccoResponses);
                                // Only the record id's presence is tested, but the cached card and
                                // customer id strings are converted too. All three must therefore
                                // have been cached together as numeric text.
                                if (!string.IsNullOrEmpty(storedEAIVId))
                                {
                                    currentEAIVId = Convert.ToInt32(storedEAIVId);
                                    userCardId = Convert.ToInt32(storedEAIVCardId);
                                    userCustomerId = Convert.ToInt32(storedEAIVCustId);
                                    memberCardNum = storedEAIVCardNum;
                                }
                                // A signed-in user's login ids override the cached ones. TryParse
                                // turns a non-numeric decrypted value into 0 instead of throwing.
                                if (StaticUtilities.UserSignedIn)
                                {
                                    string userLoginCardId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId").KeyValue);
                                    string userLoginCustId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCustId").KeyValue);
                                    int userLoginCardIdInt = 0;
                                    Int32.TryParse(userLoginCardId, out userLoginCardIdInt);
                                    int userLoginCustIdInt = 0;
                                    Int32.TryParse(userLoginCustId, out userLoginCustIdInt);
                                    userCardId = userLoginCardIdInt;
                                    userCustomerId = userLoginCustIdInt;
                                }
                                targetTalrizoEAIVCust.talrizo_eaiv_cust_id = currentEAIVId;
                                targetTalrizoEAIVCust.card_id = userCardId;
                                targetTalrizoEAIVCust.cust_id = userCustomerId;
                                targetTalrizoEAIVCust.card_num = memberCardNum;
                                targetTalrizoEAIVCust.lex_id = internalInstantVerifyResponse.LexId;
                                // Every successful check in this class writes status 1. On load
                                // and on page-one submit, status 1 routes straight to the consent
                                // screen.
                                targetTalrizoEAIVCust.eaiv_status = 1;
                                targetTalrizoEAIVCust.first_name = instantVerifyRequest.account_first_name;
                                targetTalrizoEAIVCust.last_name = instantVerifyRequest.account_last_name;
                                targetTalrizoEAIVCust.address = instantVerifyRequest.account_address_street1;
                                targetTalrizoEAIVCust.city = instantVerifyRequest.account_address_city;
                                targetTalrizoEAIVCust.state = instantVerifyRequest.account_address_state;
                                targetTalrizoEAIVCust.zip = instantVerifyRequest.account_address_zip;
                                targetTalrizoEAIVCust.email = instantVerifyRequest.account_email;
                                // The dob is turned back into dashed form, so 19900205 becomes
                                // 1990-02-05. The cached dob is therefore dashed after a save but
                                // yyyyMMdd after a lookup.
                                targetTalrizoEAIVCust.dob = instantVerifyRequest.account_date_of_birth.Substring(0, 4) + "-" + instantVerifyRequest.account_date_of_birth.Substring(4, 2) + "-" + instantVerifyRequest.account_date_of_birth.Substring(6, 2);
                                targetTalrizoEAIVCust.phone = instantVerifyRequest.account_telephone;
                                // Tobacco responses cached earlier are carried into the save. When
                                // none are cached, an empty string is sent.
                                targetTalrizoEAIVCust.tobaccoResponses = "";
                                if (!string.IsNullOrEmpty(tobaccoResponses))
                                {
                                    targetTalrizoEAIVCust.tobaccoResponses = tobaccoResponses;
                                }
                                // Channel, audit user names and account_id are fixed values and
                                // the app-wide account id, not form input.
                                targetTalrizoEAIVCust.channel = "MOBILE";
                                targetTalrizoEAIVCust.insert_user = "SymeVel";
                                targetTalrizoEAIVCust.last_modified_user = "SymeVel";
                                targetTalrizoEAIVCust.account_id = TemplateApp.Utilities.StaticUtilities.StaticAccountIdInt;
                                // ConfigureAwait(false) lets the rest continue on a pool thread.
                                // What remains is the cache update and StartActivity, both called
                                // from that thread.
                                int insertedTalrizoEAIVId = await SharedClient.UpdateTalrizoEAIVCustByModel(targetTalrizoEAIVCust).ConfigureAwait(false);
                                // Only a returned id above 1 replaces the record id. A result of 0
                                // or 1 leaves the cached id, or 0, in the model that is cached
                                // next.
                                if (insertedTalrizoEAIVId > 1)
                                {
                                    targetTalrizoEAIVCust.talrizo_eaiv_cust_id = insertedTalrizoEAIVId;
                                }
                                // The saved model is cached before leaving, as on every success
                                // path, so the consent screen can read the record's ids and
                                // details.
                                TemplateApp.Utilities.StaticUtilities.UpdateUserEAIVInformation(targetTalrizoEAIVCust);
                                Intent certifyconsentpage = new Intent(this, typeof(CertifyConsent));
                                certifyconsentpage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                this.StartActivity(certifyconsentpage);
                            }
                            else if (internalInstantVerifyResponse.PrimaryFiveVerified && !internalInstantVerifyResponse.Ssn4FullNameMatch)
                            {
                                // The identity checks passed but the SSN did not match the name,
                                // so only the alternate address option is offered.
                                ShowSecondaryAddressOptionOnly();
                            }
                            else
                            {
                                // FailedVerificationTwo re-enables submit and keeps the typed SSN,
                                // so the user can correct it and try again.
                                FailedVerificationTwo();
                            }
                        }
                        else
                        {
                            // The address-path request takes the street, city, state and zip from
                            // page two's first address, and the name, phone and email from page
                            // one.
                            LexisNexisInstantVerifyRequest instantVerifyRequest = new LexisNexisInstantVerifyRequest();
                            instantVerifyRequest.account_first_name = _etFirstName.Text.ToUpper();
                            instantVerifyRequest.account_last_name = _etLastName.Text.ToUpper();
                            instantVerifyRequest.account_address_street1 = etAgeVerifyAddress1.Text.ToUpper();
                            instantVerifyRequest.account_address_street2 = "";
                            instantVerifyRequest.account_address_city = etAgeVerifyAddress1City.Text.ToUpper();
                            instantVerifyRequest.account_address_state = etAgeVerifyAddress1State.Text.ToUpper();
                            instantVerifyRequest.account_address_zip = etAgeVerifyAddress1Zipcode.Text.ToUpper();
                            instantVerifyRequest.account_telephone = _etPhone.Text.ToUpper();
                            DateTime birthDate;
                            if (_etBirthDate.Text.Contains("/"))
                            {
                                string[] birthDateSplit = _etBirthDate.Text.Split('/');
                                Int32.TryParse(birthDateSplit[1], out birthDay);
                                Int32.TryParse(birthDateSplit[0], out birthMon);
                                Int32.TryParse(birthDateSplit[2], out birthYear);
                            }
                            else
                            {
                                Int32.TryParse(_etBirthDate.Text.Substring(2, 2), out birthDay);
                                Int32.TryParse(_etBirthDate.Text.Substring(0, 2), out birthMon);
                                Int32.TryParse(_etBirthDate.Text.Substring(4, 4), out birthYear);
                            }
                            birthDate = Convert.ToDateTime(birthYear.ToString() + "-" + birthMon.ToString() + "-" + birthDay.ToString());
                            instantVerifyRequest.account_date_of_birth = birthDate.ToString("yyyyMMdd");
                            instantVerifyRequest.account_email = _etEmail.Text.ToUpper();

                            InternalInstantVerifyResponse internalInstantVerifyResponse = InstantVerify(instantVerifyRequest);
                            // Primary checks with occupancy save the record. Primary checks
                            // without occupancy switch to the SSN option. Failed primary checks
                            // try the second address if one was given, and otherwise show the
                            // generic error.
                            if (internalInstantVerifyResponse.PrimaryFiveVerified)
                            {
                                if (internalInstantVerifyResponse.IdentityOccupancyVerified)
                                {
                                    int currentEAIVId = 0;
                                    int userCardId = 0;
                                    int userCustomerId = 0;
                                    string memberCardNum = "";
                                    string storedEAIVCardNum = "";
                                    string tobaccoResponses = "";
                                    string storedEAIVId = "";
                                    string storedEAIVCardId = "";
                                    string storedEAIVCustId = "";
                                    TalrizoEAIVCust targetTalrizoEAIVCust = new TalrizoEAIVCust();
                                    DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVId", out storedEAIVId);
                                    DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardId", out storedEAIVCardId);
                                    DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCustId", out storedEAIVCustId);
                                    DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardNum", out storedEAIVCardNum);
                                    DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVTobaccoResponses", out tobaccoResponses);
                                    if (!string.IsNullOrEmpty(storedEAIVId))
                                    {
                                        currentEAIVId = Convert.ToInt32(storedEAIVId);
                                        userCardId = Convert.ToInt32(storedEAIVCardId);
                                        userCustomerId = Convert.ToInt32(storedEAIVCustId);
                                        memberCardNum = storedEAIVCardNum;
                                    }
                                    if (StaticUtilities.UserSignedIn)
                                    {
                                        string userLoginCardId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId").KeyValue);
                                        string userLoginCustId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCustId").KeyValue);
                                        int userLoginCardIdInt = 0;
                                        Int32.TryParse(userLoginCardId, out userLoginCardIdInt);
                                        int userLoginCustIdInt = 0;
                                        Int32.TryParse(userLoginCustId, out userLoginCustIdInt);
                                        userCardId = userLoginCardIdInt;
                                        userCustomerId = userLoginCustIdInt;
                                    }
                                    targetTalrizoEAIVCust.talrizo_eaiv_cust_id = currentEAIVId;
                                    targetTalrizoEAIVCust.card_id = userCardId;
                                    targetTalrizoEAIVCust.cust_id = userCustomerId;
                                    targetTalrizoEAIVCust.card_num = memberCardNum;
                                    targetTalrizoEAIVCust.lex_id = internalInstantVerifyResponse.LexId;
                                    targetTalrizoEAIVCust.eaiv_status = 1;
                                    targetTalrizoEAIVCust.first_name = instantVerifyRequest.account_first_name;
                                    targetTalrizoEAIVCust.last_name = instantVerifyRequest.account_last_name;
                                    targetTalrizoEAIVCust.address = instantVerifyRequest.account_address_street1;
                                    targetTalrizoEAIVCust.city = instantVerifyRequest.account_address_city;
                                    targetTalrizoEAIVCust.state = instantVerifyRequest.account_address_state;
                                    targetTalrizoEAIVCust.zip = instantVerifyRequest.account_address_zip;
                                    targetTalrizoEAIVCust.email = instantVerifyRequest.account_email;
                                    targetTalrizoEAIVCust.dob = instantVerifyRequest.account_date_of_birth.Substring(0, 4) + "-" + instantVerifyRequest.account_date_of_birth.Substring(4, 2) + "-" + instantVerifyRequest.account_date_of_birth.Substring(6, 2);
                                    targetTalrizoEAIVCust.phone = instantVerifyRequest.account_telephone;
                                    targetTalrizoEAIVCust.tobaccoResponses = "";
                                    if (!string.IsNullOrEmpty(tobaccoResponses))
                                    {
                                        targetTalrizoEAIVCust.tobaccoResponses = tobaccoResponses;
                                    }
                                    targetTalrizoEAIVCust.channel = "MOBILE";
                                    targetTalrizoEAIVCust.insert_user = "SymeVel";
                                    targetTalrizoEAIVCust.last_modified_user = "SymeVel";
                                    targetTalrizoEAIVCust.account_id = TemplateApp.Utilities.StaticUtilities.StaticAccountIdInt;
                                    int insertedTalrizoEAIVId = await SharedClient.UpdateTalrizoEAIVCustByModel(targetTalrizoEAIVCust).ConfigureAwait(false);
                                    if (insertedTalrizoEAIVId > 1)
                                    {
                                        targetTalrizoEAIVCust.talrizo_eaiv_cust_id = insertedTalrizoEAIVId;
                                    }
                                    TemplateApp.Utilities.StaticUtilities.UpdateUserEAIVInformation(targetTalrizoEAIVCust);
                                    Intent certifyconsentpage = new Intent(this, typeof(CertifyConsent));
                                    certifyconsentpage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                    this.StartActivity(certifyconsentpage);
                                }
                                else
                                {
                                    // Swaps the address inputs for the SSN box. ResetSecondaryForm
                                    // clears what was typed in the address fields.
                                    ShowSsn4OptionOnly();
                                }
                            }
                            else if (!string.IsNullOrEmpty(etAgeVerifyAddress2.Text))
                            {
                                // The same request variable is rebuilt for the second address, so
                                // the save below records the second address, not the first.
                                instantVerifyRequest = new LexisNexisInstantVerifyRequest();
                                instantVerifyRequest.account_first_name = _etFirstName.Text.ToUpper();
                                instantVerifyRequest.account_last_name = _etLastName.Text.ToUpper();
                                instantVerifyRequest.account_address_street1 = etAgeVerifyAddress2.Text.ToUpper();
                                instantVerifyRequest.account_address_street2 = "";
                                instantVerifyRequest.account_address_city = etAgeVerifyAddress2City.Text.ToUpper();
                                instantVerifyRequest.account_address_state = etAgeVerifyAddress2State.Text.ToUpper();
                                instantVerifyRequest.account_address_zip = etAgeVerifyAddress2Zipcode.Text.ToUpper();
                                instantVerifyRequest.account_telephone = _etPhone.Text.ToUpper();
                                if (_etBirthDate.Text.Contains("/"))
                                {
                                    string[] birthDateSplit = _etBirthDate.Text.Split('/');
                                    Int32.TryParse(birthDateSplit[1], out birthDay);
                                    Int32.TryParse(birthDateSplit[0], out birthMon);
                                    Int32.TryParse(birthDateSplit[2], out birthYear);
                                }
                                else
                                {
                                    Int32.TryParse(_etBirthDate.Text.Substring(2, 2), out birthDay);
                                    Int32.TryParse(_etBirthDate.Text.Substring(0, 2), out birthMon);
                                    Int32.TryParse(_etBirthDate.Text.Substring(4, 4), out birthYear);
                                }
                                birthDate = Convert.ToDateTime(birthYear.ToString() + "-" + birthMon.ToString() + "-" + birthDay.ToString());
                                instantVerifyRequest.account_date_of_birth = birthDate.ToString("yyyyMMdd");
                                instantVerifyRequest.account_email = _etEmail.Text.ToUpper();

                                // The second address goes through the same checks. It can also end
                                // on the SSN option, but never on a third address.
                                InternalInstantVerifyResponse secondAddressVerifiedCheck = InstantVerify(instantVerifyRequest);
                                if (secondAddressVerifiedCheck.PrimaryFiveVerified)
                                {
                                    if (secondAddressVerifiedCheck.IdentityOccupancyVerified)
                                    {
                                        int currentEAIVId = 0;
                                        int userCardId = 0;
                                        int userCustomerId = 0;
                                        string memberCardNum = "";
                                        string storedEAIVCardNum = "";
                                        string tobaccoResponses = "";
                                        string storedEAIVId = "";
                                        string storedEAIVCardId = "";
                                        string storedEAIVCustId = "";
                                        TalrizoEAIVCust targetTalrizoEAIVCust = new TalrizoEAIVCust();
                                        DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVId", out storedEAIVId);
                                        DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardId", out storedEAIVCardId);
                                        DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCustId", out storedEAIVCustId);
                                        DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardNum", out storedEAIVCardNum);
                                        DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVTobaccoResponses", out tobaccoResponses);
                                        if (!string.IsNullOrEmpty(storedEAIVId))
                                        {
                                            currentEAIVId = Convert.ToInt32(storedEAIVId);
                                            userCardId = Convert.ToInt32(storedEAIVCardId);
                                            userCustomerId = Convert.ToInt32(storedEAIVCustId);
                                            memberCardNum = storedEAIVCardNum;
                                        }
                                        if (StaticUtilities.UserSignedIn)
                                        {
                                            string userLoginCardId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId").KeyValue);
                                            string userLoginCustId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCustId").KeyValue);
                                            int userLoginCardIdInt = 0;
                                            Int32.TryParse(userLoginCardId, out userLoginCardIdInt);
                                            int userLoginCustIdInt = 0;
                                            Int32.TryParse(userLoginCustId, out userLoginCustIdInt);
                                            userCardId = userLoginCardIdInt;
                                            userCustomerId = userLoginCustIdInt;
                                        }
                                        targetTalrizoEAIVCust.talrizo_eaiv_cust_id = currentEAIVId;
                                        targetTalrizoEAIVCust.card_id = userCardId;
                                        targetTalrizoEAIVCust.cust_id = userCustomerId;
                                        targetTalrizoEAIVCust.card_num = memberCardNum;
                                        targetTalrizoEAIVCust.lex_id = secondAddressVerifiedCheck.LexId;
                                        targetTalrizoEAIVCust.eaiv_status = 1;
                                        targetTalrizoEAIVCust.first_name = instantVerifyRequest.account_first_name;
                                        targetTalrizoEAIVCust.last_name = instantVerifyRequest.account_last_name;
                                        targetTalrizoEAIVCust.address = instantVerifyRequest.account_address_street1;
                                        targetTalrizoEAIVCust.city = instantVerifyRequest.account_address_city;
                                        targetTalrizoEAIVCust.state = instantVerifyRequest.account_address_state;
                                        targetTalrizoEAIVCust.zip = instantVerifyRequest.account_address_zip;
                                        targetTalrizoEAIVCust.email = instantVerifyRequest.account_email;
                                        targetTalrizoEAIVCust.dob = instantVerifyRequest.account_date_of_birth.Substring(0, 4) + "-" + instantVerifyRequest.account_date_of_birth.Substring(4, 2) + "-" + instantVerifyRequest.account_date_of_birth.Substring(6, 2);
                                        targetTalrizoEAIVCust.phone = instantVerifyRequest.account_telephone;
                                        targetTalrizoEAIVCust.tobaccoResponses = "";
                                        if (!string.IsNullOrEmpty(tobaccoResponses))
                                        {
                                            targetTalrizoEAIVCust.tobaccoResponses = tobaccoResponses;
                                        }
                                        targetTalrizoEAIVCust.channel = "MOBILE";
                                        targetTalrizoEAIVCust.insert_user = "SymeVel";
                                        targetTalrizoEAIVCust.last_modified_user = "SymeVel";
                                        targetTalrizoEAIVCust.account_id = TemplateApp.Utilities.StaticUtilities.StaticAccountIdInt;
                                        int insertedTalrizoEAIVId = await SharedClient.UpdateTalrizoEAIVCustByModel(targetTalrizoEAIVCust).ConfigureAwait(false);
                                        if (insertedTalrizoEAIVId > 1)
                                        {
                                            targetTalrizoEAIVCust.talrizo_eaiv_cust_id = insertedTalrizoEAIVId;
                                        }
                                        TemplateApp.Utilities.StaticUtilities.UpdateUserEAIVInformation(targetTalrizoEAIVCust);
                                        Intent certifyconsentpage = new Intent(this, typeof(CertifyConsent));
                                        certifyconsentpage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                        this.StartActivity(certifyconsentpage);
                                    }
                                    else
                                    {
                                        ShowSsn4OptionOnly();
                                    }
                                }
                                else
                                {
                                    // If the second address also fails the primary checks, the
                                    // generic error message is shown and submit stays unclickable.
                                    FailedSubmissionTwo();
                                }
                            }
                            else
                            {
                                // With no second address to try, a failed primary check ends in
                                // the same generic message.
                                FailedSubmissionTwo();
                            }
                        }
                    });
                }
                catch
                {
                    FailedSubmissionTwo();
                }
            }
        }

        /// <summary>
        /// Each Show and Failed method has a UIThread partner because its callers run inside
        /// Task.Run. RunOnUiThread moves the view changes back to the UI thread.
        /// </summary>
        private void ShowSecondaryAddressOptionOnly()
        {
            RunOnUiThread(ShowSecondaryAddressOptionOnlyUIThread);
        }

        /// <summary>
        /// After the reset, only the tvSsn4First prompt and the manual address box are shown. The
        /// spinner stays hidden, so the address path is the only one offered.
        /// </summary>
        private void ShowSecondaryAddressOptionOnlyUIThread()
        {
            ResetSecondaryForm();
            // The hidden spinner's choice decides the path on submit, so it follows the box shown.
            FindViewById<Spinner>(Resource.Id.spinner).SetSelection(1);
            TextView tvSsn4First = FindViewById<TextView>(Resource.Id.tvSsn4First);
            tvSsn4First.Visibility = ViewStates.Visible;
            LinearLayout llAgeVerifyAddress1ManualEntryBox = FindViewById<LinearLayout>(Resource.Id.liAgeVerifyAddress1ManualEntryBox);
            llAgeVerifyAddress1ManualEntryBox.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marshals the SSN-only view to the UI thread for callers running inside Task.Run.
        /// </summary>
        private void ShowSsn4OptionOnly()
        {
            RunOnUiThread(ShowSsn4OptionOnlyUIThread);
        }

        /// <summary>
        /// Counterpart of the address-only view. After the reset, only the SSN box and its prompt
        /// are shown, with the spinner hidden.
        /// </summary>
        private void ShowSsn4OptionOnlyUIThread()
        {
            ResetSecondaryForm();
            // Index 0 goes with the SSN box here, just as index 1 goes with the address box in the
            // address-only view.
            FindViewById<Spinner>(Resource.Id.spinner).SetSelection(0);
            TextView tvSsn4LastOption = FindViewById<TextView>(Resource.Id.tvSsn4LastOption);
            tvSsn4LastOption.Visibility = ViewStates.Visible;
            LinearLayout llSsn4Box = FindViewById<LinearLayout>(Resource.Id.llSsn4Box);
            llSsn4Box.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marshals page two's cannot-verify message to the UI thread.
        /// </summary>
        private void FailedVerificationTwo()
        {
            RunOnUiThread(FailedVerificationTwoUIThread);
        }

        /// <summary>
        /// Leaves the fallback inputs as typed and re-enables submit, so corrected values can be
        /// sent again.
        /// </summary>
        private void FailedVerificationTwoUIThread()
        {
            Button btnAgeVerifyTwoSubmit = FindViewById<Button>(Resource.Id.btnAgeVerifyTwoSubmit);
            btnAgeVerifyTwoSubmit.Clickable = true;
            btnAgeVerifyTwoSubmit.Invalidate();
            TextView tvAgeVerifyTwoErrorMessage = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoErrorMessage);
            tvAgeVerifyTwoErrorMessage.Text = "Unable to verify with information provided.";
            tvAgeVerifyTwoErrorMessage.Visibility = ViewStates.Visible;
            TextView tvAgeVerifyTwoProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoProcessing);
            tvAgeVerifyTwoProcessing.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Marshals page two's generic error message to the UI thread. It is used both when the
        /// service path ends without a match and when an exception is caught.
        /// </summary>
        private void FailedSubmissionTwo()
        {
            RunOnUiThread(FailedSubmissionTwoUIThread);
        }

        /// <summary>
        /// Unlike FailedVerificationTwoUIThread, this sets submit unclickable, and page two's clear
        /// handler does not re-enable it. Only ResetSecondaryForm, run by the option methods, turns
        /// it back on.
        /// </summary>
        private void FailedSubmissionTwoUIThread()
        {
            Button btnAgeVerifyTwoSubmit = FindViewById<Button>(Resource.Id.btnAgeVerifyTwoSubmit);
            btnAgeVerifyTwoSubmit.Clickable = false;
            btnAgeVerifyTwoSubmit.Invalidate();
            TextView tvAgeVerifyTwoProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoProcessing);
            tvAgeVerifyTwoProcessing.Visibility = ViewStates.Gone;
            TextView tvAgeVerifyTwoErrorMessage = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoErrorMessage);
            tvAgeVerifyTwoErrorMessage.Text = "Unexpected error occurred.\nPlease try again later.";
            tvAgeVerifyTwoErrorMessage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Empties every page-two input and the error text. Box visibility, the error line's
        /// visibility and submit's clickable state are all left as they are.
        /// </summary>
        private void ButtonClickedAgeVerifyTwoClear(object sender, EventArgs e)
        {
            EditText etAgeVerifySsn4 = FindViewById<EditText>(Resource.Id.etAgeVerifySsn4);
            etAgeVerifySsn4.Text = "";
            EditText etAgeVerifyAddress1 = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1);
            etAgeVerifyAddress1.Text = "";
            EditText etAgeVerifyAddress1City = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1City);
            etAgeVerifyAddress1City.Text = "";
            EditText etAgeVerifyAddress1State = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1State);
            etAgeVerifyAddress1State.Text = "";
            EditText etAgeVerifyAddress1Zipcode = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress1Zipcode);
            etAgeVerifyAddress1Zipcode.Text = "";
            EditText etAgeVerifyAddress2 = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2);
            etAgeVerifyAddress2.Text = "";
            EditText etAgeVerifyAddress2City = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2City);
            etAgeVerifyAddress2City.Text = "";
            EditText etAgeVerifyAddress2State = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2State);
            etAgeVerifyAddress2State.Text = "";
            EditText etAgeVerifyAddress2Zipcode = FindViewById<EditText>(Resource.Id.etAgeVerifyAddress2Zipcode);
            etAgeVerifyAddress2Zipcode.Text = "";
            TextView tvAgeVerifyTwoErrorMessage = FindViewById<TextView>(Resource.Id.tvAgeVerifyTwoErrorMessage);
            tvAgeVerifyTwoErrorMessage.Text = "";
        }

        /// <summary>
        /// Validates page one on the UI thread and gathers every problem into one newline-separated
        /// message. Only with no errors does it look up an existing record and, if none has a
        /// positive status, call the service. The parsed birth day, month and year stay in locals
        /// that the background lambda reuses.
        /// </summary>
        private async void SubmitAgeVerifyInformation()
        {
            // Submit is disabled and the processing line shown before validation. The error branch
            // below undoes both.
            Button btnAgeVerifySubmit = FindViewById<Button>(Resource.Id.btnAgeVerifySubmit);
            btnAgeVerifySubmit.Clickable = false;
            btnAgeVerifySubmit.Invalidate();
            TextView tvAgeVerifyProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyProcessing);
            tvAgeVerifyProcessing.Visibility = ViewStates.Visible;
            TextView tvAgeVerifyError = FindViewById<TextView>(Resource.Id.tvAgeVerifyErrorMessage);
            tvAgeVerifyError.Text = "";
            tvAgeVerifyError.Visibility = ViewStates.Gone;

            StringBuilder sbErrorMessage = new StringBuilder();
            int birthDay = 0;
            int birthMonth = 0;
            int birthYear = 0;
            // Names, street, city and phone only need some text. State must be exactly two
            // characters and zip exactly five, with their content otherwise unchecked.
            if (string.IsNullOrEmpty(_etFirstName.Text))
            {
                sbErrorMessage.Append("First Name is required");
            }
            if (string.IsNullOrEmpty(_etLastName.Text))
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("Last Name is required");
            }
            if (string.IsNullOrEmpty(_etAddress.Text))
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("Address is required");
            }
            if (string.IsNullOrEmpty(_etCity.Text))
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("City is required");
            }
            if (string.IsNullOrEmpty(_etState.Text) || _etState.Text.Length != 2)
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("State is required");
            }
            if (string.IsNullOrEmpty(_etZipCode.Text) || _etZipCode.Text.Length != 5)
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("Zip Code is required");
            }
            if (string.IsNullOrEmpty(_etPhone.Text))
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("Phone # is required");
            }
            // The birth date is checked in one of three ways: empty, slash form or digit form.
            // Only one message about its format or parts can come from the first two branches.
            if (string.IsNullOrEmpty(_etBirthDate.Text))
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("Birth Date is required");
            }
            else if (_etBirthDate.Text.Contains("/"))
            {
                // Slash form needs exactly three parts, read as month, day and year. 1/5/1990 is
                // accepted, because the parts need not be two digits.
                string[] birthDateSplit = _etBirthDate.Text.Split('/');
                if (birthDateSplit.Length != 3)
                {
                    if (sbErrorMessage.Length > 0)
                    {
                        sbErrorMessage.Append("\n");
                    }
                    sbErrorMessage.Append("Birth Date format invalid, MM/DD/YYYY");
                }
                else
                {
                    // Each part is range-checked on its own and marks the date invalid, so one bad
                    // date can add several lines. For example, 13/32/1800 adds day, month and year
                    // errors.
                    bool birthDateInvalid = false;
                    if (!Int32.TryParse(birthDateSplit[1], out birthDay))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Birth Date has invalid day");
                        birthDateInvalid = true;
                    }
                    else if (birthDay < 1 || birthDay > 31)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Birth Date has invalid day");
                        birthDateInvalid = true;
                    }
                    if (!Int32.TryParse(birthDateSplit[0], out birthMonth))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Birth Date has invalid month");
                        birthDateInvalid = true;
                    }
                    else if (birthMonth < 1 || birthMonth > 12)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Birth Date has invalid month");
                        birthDateInvalid = true;
                    }
                    if (!Int32.TryParse(birthDateSplit[2], out birthYear))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Birth Date has invalid year");
                        birthDateInvalid = true;
                    }
                    else if (birthYear < 1900 || birthYear > DateTime.Now.Year)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Birth Date has invalid year");
                        birthDateInvalid = true;
                    }
                    // Day-in-month is checked only after all three parts passed, because
                    // DaysInMonth throws on an out-of-range month or year. 02/30/1990 fails this
                    // check, since February 1990 has 28 days.
                    if (!birthDateInvalid && birthDay > DateTime.DaysInMonth(birthYear, birthMonth))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Birth Date has invalid day");
                        birthDateInvalid = true;
                    }
                    if (!birthDateInvalid)
                    {
                        // The cut-off is exactly 21 years before now, and a date after it is under
                        // 21. Someone born on this calendar date 21 years ago passes, because the
                        // parsed date is at midnight and so not later than the cut-off.
                        DateTime latestBirthDate = DateTime.Now.AddYears(-21);
                        if (Convert.ToDateTime(birthYear.ToString() + "-" + birthMonth.ToString() + "-" + birthDay.ToString()) > latestBirthDate)
                        {
                            if (sbErrorMessage.Length > 0)
                            {
                                sbErrorMessage.Append("\n");
                            }
                            sbErrorMessage.Append("Birth Date is less than 21 years old");
                        }
                    }
                }
            }
            else
            {
                // Digit form must be exactly eight characters, cut as MMDDYYYY. For example,
                // 02291992 gives month 2, day 29 and year 1992, a leap year, so it is accepted.
                if (_etBirthDate.Text.Length != 8)
                {
                    if (sbErrorMessage.Length > 0)
                    {
                        sbErrorMessage.Append("\n");
                    }
                    sbErrorMessage.Append("Date of Birth format invalid, MM/DD/YYYY");
                }
                else
                {
                    bool birthDateInvalid = false;
                    if (!Int32.TryParse(_etBirthDate.Text.Substring(2, 2), out birthDay))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Date of Birth has invalid day");
                        birthDateInvalid = true;
                    }
                    else if (birthDay < 1 || birthDay > 31)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Date of Birth has invalid day");
                        birthDateInvalid = true;
                    }
                    if (!Int32.TryParse(_etBirthDate.Text.Substring(0, 2), out birthMonth))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Date of Birth has invalid month");
                        birthDateInvalid = true;
                    }
                    else if (birthMonth < 1 || birthMonth > 12)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Date of Birth has invalid month");
                        birthDateInvalid = true;
                    }
                    if (!Int32.TryParse(_etBirthDate.Text.Substring(4, 4), out birthYear))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Date of Birth has invalid year");
                        birthDateInvalid = true;
                    }
                    else if (birthYear < 1900 || birthYear > DateTime.Now.Year)
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Date of Birth has invalid year");
                        birthDateInvalid = true;
                    }
                    if (!birthDateInvalid && birthDay > DateTime.DaysInMonth(birthYear, birthMonth))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Date of Birth has invalid day");
                        birthDateInvalid = true;
                    }
                    if (!birthDateInvalid)
                    {
                        DateTime latestBirthDate = DateTime.Now.AddYears(-21);
                        if (Convert.ToDateTime(birthYear.ToString() + "-" + birthMonth.ToString() + "-" + birthDay.ToString()) > latestBirthDate)
                        {
                            if (sbErrorMessage.Length > 0)
                            {
                                sbErrorMessage.Append("\n");
                            }
                            sbErrorMessage.Append("Date of Birth is less than 21 years old");
                        }
                    }
                }
            }
            // The email must be present and match the pattern below after trimming.
            if (string.IsNullOrEmpty(_etEmail.Text))
            {
                if (sbErrorMessage.Length > 0)
                {
                    sbErrorMessage.Append("\n");
                }
                sbErrorMessage.Append("Email is required");
            }
            else
            {
                try
                {
                    Regex rgxEmail = new Regex(@"([a-zA-Z0-9\—\–\-\\_\\.]+)@([a-zA-Z0-9\—\–\-\\_\\.]+)\.([a-zA-Z0-9]+)$");
                    if (!rgxEmail.IsMatch(_etEmail.Text.Trim()))
                    {
                        if (sbErrorMessage.Length > 0)
                        {
                            sbErrorMessage.Append("\n");
                        }
                        sbErrorMessage.Append("Email is invalid");
                    }
                }
                catch
                {
                    // Any exception from building or running the pattern is reported as an invalid
                    // email instead of escaping the handler.
                    if (sbErrorMessage.Length > 0)
                    {
                        sbErrorMessage.Append("\n");
                    }
                    sbErrorMessage.Append("Email is invalid");
                }
            }
            // Any error restores submit, hides the processing line and shows all messages at once.
            if (sbErrorMessage.Length > 0)
            {
                btnAgeVerifySubmit.Clickable = true;
                btnAgeVerifySubmit.Invalidate();
                tvAgeVerifyProcessing.Visibility = ViewStates.Gone;
                tvAgeVerifyError.Text = sbErrorMessage.ToString();
                tvAgeVerifyError.Visibility = ViewStates.Visible;
            }
            else
            {
                // Exceptions inside the lambda are caught there and shown through
                // FailedSubmission. Awaiting the task keeps the handler alive until the background
                // work ends.
                await Task.Run(async () =>
                {
                    try
                    {
                        LexisNexisInstantVerifyRequest instantVerifyRequest = new LexisNexisInstantVerifyRequest();
                        // Values are trimmed and upper-cased here, whereas page two's requests are
                        // only upper-cased.
                        instantVerifyRequest.account_first_name = _etFirstName.Text.Trim().ToUpper();
                        instantVerifyRequest.account_last_name = _etLastName.Text.Trim().ToUpper();
                        instantVerifyRequest.account_address_street1 = _etAddress.Text.Trim().ToUpper();
                        instantVerifyRequest.account_address_street2 = "";
                        instantVerifyRequest.account_address_city = _etCity.Text.Trim().ToUpper();
                        instantVerifyRequest.account_address_state = _etState.Text.Trim().ToUpper();
                        instantVerifyRequest.account_address_zip = _etZipCode.Text.Trim().ToUpper();
                        instantVerifyRequest.account_telephone = _etPhone.Text.Trim().ToUpper();
                        // Rebuilt from the validated parts, so 1990, 2 and 5 become 19900205. The
                        // same request is reused for the service call if no record is found.
                        DateTime birthDate = Convert.ToDateTime(birthYear.ToString() + "-" + birthMonth.ToString() + "-" + birthDay.ToString());
                        instantVerifyRequest.account_date_of_birth = birthDate.ToString("yyyyMMdd");
                        instantVerifyRequest.account_email = _etEmail.Text.Trim().ToUpper();

                        // The lookup model starts with zero ids and only name, city and dob. A
                        // signed-in user's login ids are added when TryParse accepts them.
                        TalrizoEAIVCust requestTalrizoEAIVCust = new TalrizoEAIVCust();
                        requestTalrizoEAIVCust.talrizo_eaiv_cust_id = 0;
                        requestTalrizoEAIVCust.card_id = 0;
                        requestTalrizoEAIVCust.cust_id = 0;
                        if (StaticUtilities.UserSignedIn)
                        {
                            string userLoginCardId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardId").KeyValue);
                            string userLoginCustId = StaticUtilities.Decrypt(SqliteRepositories.DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCustId").KeyValue);
                            int userLoginCardIdInt = 0;
                            Int32.TryParse(userLoginCardId, out userLoginCardIdInt);
                            int userLoginCustIdInt = 0;
                            Int32.TryParse(userLoginCustId, out userLoginCustIdInt);
                            requestTalrizoEAIVCust.card_id = userLoginCardIdInt;
                            requestTalrizoEAIVCust.cust_id = userLoginCustIdInt;
                        }
                        requestTalrizoEAIVCust.first_name = instantVerifyRequest.account_first_name;
                        requestTalrizoEAIVCust.last_name = instantVerifyRequest.account_last_name;
                        requestTalrizoEAIVCust.city = instantVerifyRequest.account_address_city;
                        // The lookup sends the dob dashed, for example 1990-02-05.
                        requestTalrizoEAIVCust.dob = instantVerifyRequest.account_date_of_birth.Substring(0, 4) + "-" + instantVerifyRequest.account_date_of_birth.Substring(4, 2) + "-" + instantVerifyRequest.account_date_of_birth.Substring(6, 2);
                        int currentEAIVStatus = 0;
                        // Runs on a pool thread after this await because of ConfigureAwait(false).
                        // Activities started below are launched from that thread.
                        DataTable talrizoEAIVTable = await SharedClient.SelectTalrizoEAIVCustByModel(requestTalrizoEAIVCust).ConfigureAwait(false);
                        if (talrizoEAIVTable != null)
                        {
                            if (talrizoEAIVTable.Rows.Count > 0)
                            {
                                currentEAIVStatus = Convert.ToInt32(talrizoEAIVTable.Rows[0]["eaiv_status"]);
                                requestTalrizoEAIVCust.talrizo_eaiv_cust_id = Convert.ToInt32(talrizoEAIVTable.Rows[0]["talrizo_eaiv_cust_id"]);
                                // card_id and cust_id are taken from the row only when their text
                                // is non-empty. A DBNull converts to an empty string, so the login
                                // ids or 0 are kept.
                                if (!string.IsNullOrEmpty(talrizoEAIVTable.Rows[0]["card_id"].ToString()))
                                {
                                    requestTalrizoEAIVCust.card_id = Convert.ToInt32(talrizoEAIVTable.Rows[0]["card_id"]);
                                }
                                if (!string.IsNullOrEmpty(talrizoEAIVTable.Rows[0]["cust_id"].ToString()))
                                {
                                    requestTalrizoEAIVCust.cust_id = Convert.ToInt32(talrizoEAIVTable.Rows[0]["cust_id"]);
                                }
                                requestTalrizoEAIVCust.card_num = talrizoEAIVTable.Rows[0]["card_num"].ToString();
                                requestTalrizoEAIVCust.lex_id = talrizoEAIVTable.Rows[0]["lex_id"].ToString();
                                requestTalrizoEAIVCust.eaiv_status = currentEAIVStatus;
                                requestTalrizoEAIVCust.first_name = talrizoEAIVTable.Rows[0]["first_name"].ToString();
                                requestTalrizoEAIVCust.last_name = talrizoEAIVTable.Rows[0]["last_name"].ToString();
                                requestTalrizoEAIVCust.address = talrizoEAIVTable.Rows[0]["address"].ToString();
                                requestTalrizoEAIVCust.city = talrizoEAIVTable.Rows[0]["city"].ToString();
                                requestTalrizoEAIVCust.state = talrizoEAIVTable.Rows[0]["state"].ToString();
                                requestTalrizoEAIVCust.zip = talrizoEAIVTable.Rows[0]["zip"].ToString();
                                requestTalrizoEAIVCust.email = talrizoEAIVTable.Rows[0]["email_addr"].ToString();
                                requestTalrizoEAIVCust.dob = Convert.ToDateTime(talrizoEAIVTable.Rows[0]["birth_date"]).ToString("yyyyMMdd");
                                requestTalrizoEAIVCust.phone = talrizoEAIVTable.Rows[0]["phone"].ToString();
                                requestTalrizoEAIVCust.tobaccoResponses = talrizoEAIVTable.Rows[0]["tobacco_responses"].ToString();
                                // A found record is cached whatever its status, so a status-0
                                // record's ids are available to the save path below.
                                StaticUtilities.UpdateUserEAIVInformation(requestTalrizoEAIVCust);
                            }
                        }
                        // Only a positive status skips the service. 1, 2 and 3 each open their
                        // screen, and a higher value matches no case, leaving the processing line
                        // shown and submit unclickable.
                        if (currentEAIVStatus > 0)
                        {
                            switch (currentEAIVStatus)
                            {
                                case 1:
                                    Intent certifyconsentpage = new Intent(this, typeof(CertifyConsent));
                                    certifyconsentpage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                    this.StartActivity(certifyconsentpage);
                                    break;
                                case 2:
                                    Intent idquizpage = new Intent(this, typeof(IdentityQuiz));
                                    idquizpage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                    this.StartActivity(idquizpage);
                                    break;
                                case 3:
                                    Intent identityVerifiedPage = new Intent(this, typeof(AgeIdentityVerified));
                                    identityVerifiedPage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                    this.StartActivity(identityVerifiedPage);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // The order of checks matters. A failed discovery goes to page two
                            // before the primary checks are looked at, and a response without a
                            // LexID fails discovery, so it lands there as well.
                            InternalInstantVerifyResponse internalInstantVerifyResponse = InstantVerify(instantVerifyRequest);
                            if (!internalInstantVerifyResponse.DiscoveryPassed)
                            {
                                ShowSecondaryOptions();
                            }
                            else if (!internalInstantVerifyResponse.PrimaryFiveVerified)
                            {
                                // Discovery passed but one of the five checks failed. The user
                                // stays on page one with the cannot-verify message and submit
                                // re-enabled.
                                FailedVerification();
                            }
                            else if (!internalInstantVerifyResponse.IdentityOccupancyVerified)
                            {
                                // The five checks passed but occupancy did not, so both fallback
                                // options are offered on page two.
                                ShowSecondaryOptions();
                            }
                            else
                            {
                                int currentEAIVId = 0;
                                int userCardId = 0;
                                int userCustomerId = 0;
                                string memberCardNum = "";
                                string storedEAIVCardNum = "";
                                string tobaccoResponses = "";
                                string storedEAIVId = "";
                                string storedEAIVCardId = "";
                                string storedEAIVCustId = "";
                                TalrizoEAIVCust targetTalrizoEAIVCust = new TalrizoEAIVCust();
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVId", out storedEAIVId);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardId", out storedEAIVCardId);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCustId", out storedEAIVCustId);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVCardNum", out storedEAIVCardNum);
                                DeviceSpecRepository.TryGetDeviceSpecValue("UserEAIVTobaccoResponses", out tobaccoResponses);
                                // Unlike the page-two saves, this path does not apply the login
                                // ids. Card and customer ids come only from the cached values, or
                                // stay 0.
                                if (!string.IsNullOrEmpty(storedEAIVId))
                                {
                                    currentEAIVId = Convert.ToInt32(storedEAIVId);
                                    userCardId = Convert.ToInt32(storedEAIVCardId);
                                    userCustomerId = Convert.ToInt32(storedEAIVCustId);
                                    memberCardNum = storedEAIVCardNum;
                                }
                                targetTalrizoEAIVCust.talrizo_eaiv_cust_id = currentEAIVId;
                                targetTalrizoEAIVCust.card_id = userCardId;
                                targetTalrizoEAIVCust.cust_id = userCustomerId;
                                targetTalrizoEAIVCust.card_num = memberCardNum;
                                targetTalrizoEAIVCust.lex_id = internalInstantVerifyResponse.LexId;
                                targetTalrizoEAIVCust.eaiv_status = 1;
                                targetTalrizoEAIVCust.first_name = instantVerifyRequest.account_first_name;
                                targetTalrizoEAIVCust.last_name = instantVerifyRequest.account_last_name;
                                targetTalrizoEAIVCust.address = instantVerifyRequest.account_address_street1;
                                targetTalrizoEAIVCust.city = instantVerifyRequest.account_address_city;
                                targetTalrizoEAIVCust.state = instantVerifyRequest.account_address_state;
                                targetTalrizoEAIVCust.zip = instantVerifyRequest.account_address_zip;
                                targetTalrizoEAIVCust.email = instantVerifyRequest.account_email;
                                targetTalrizoEAIVCust.dob = instantVerifyRequest.account_date_of_birth.Substring(0, 4) + "-" + instantVerifyRequest.account_date_of_birth.Substring(4, 2) + "-" + instantVerifyRequest.account_date_of_birth.Substring(6, 2);
                                targetTalrizoEAIVCust.phone = instantVerifyRequest.account_telephone;
                                targetTalrizoEAIVCust.tobaccoResponses = "";
                                if (!string.IsNullOrEmpty(tobaccoResponses))
                                {
                                    targetTalrizoEAIVCust.tobaccoResponses = tobaccoResponses;
                                }
                                targetTalrizoEAIVCust.channel = "MOBILE";
                                targetTalrizoEAIVCust.insert_user = "SymeVel";
                                targetTalrizoEAIVCust.last_modified_user = "SymeVel";
                                targetTalrizoEAIVCust.account_id = TemplateApp.Utilities.StaticUtilities.StaticAccountIdInt;
                                int insertedTalrizoEAIVId = await SharedClient.UpdateTalrizoEAIVCustByModel(targetTalrizoEAIVCust).ConfigureAwait(false);
                                // Only a returned id above 1 replaces the record id, as on page
                                // two.
                                if (insertedTalrizoEAIVId > 1)
                                {
                                    targetTalrizoEAIVCust.talrizo_eaiv_cust_id = insertedTalrizoEAIVId;
                                }
                                TemplateApp.Utilities.StaticUtilities.UpdateUserEAIVInformation(targetTalrizoEAIVCust);
                                // Leaves for the consent screen after caching, matching the
                                // status-1 routing used on load.
                                Intent certifyconsentpage = new Intent(this, typeof(CertifyConsent));
                                certifyconsentpage.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                                this.StartActivity(certifyconsentpage);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception, from the lookup, parsing, the service or the save, ends
                        // here with the generic message.
                        FailedSubmission();
                    }
                });
            }
        }

        /// <summary>
        /// Marshals the two-option view to the UI thread for the background submit.
        /// </summary>
        private void ShowSecondaryOptions()
        {
            RunOnUiThread(ShowSecondaryOptionsUIThread);
        }

        /// <summary>
        /// Offers both fallbacks. The prompt, spinner and SSN box are shown, and the spinner's
        /// handler swaps in the address box when the other entry is picked.
        /// </summary>
        private void ShowSecondaryOptionsUIThread()
        {
            ResetSecondaryForm();
            TextView tvSecondaryAddressOption = FindViewById<TextView>(Resource.Id.tvSecondaryAddressOption);
            tvSecondaryAddressOption.Visibility = ViewStates.Visible;
            RelativeLayout llSpinner = FindViewById<RelativeLayout>(Resource.Id.llSpinner);
            llSpinner.Visibility = ViewStates.Visible;
            Spinner spinner = FindViewById<Spinner>(Resource.Id.spinner);
            spinner.Visibility = ViewStates.Visible;
            LinearLayout llSsn4Box = FindViewById<LinearLayout>(Resource.Id.llSsn4Box);
            llSsn4Box.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marshals page one's cannot-verify message to the UI thread.
        /// </summary>
        private void FailedVerification()
        {
            RunOnUiThread(FailedVerificationUIThread);
        }

        /// <summary>
        /// Re-enables submit so the user can correct page one and submit again.
        /// </summary>
        private void FailedVerificationUIThread()
        {
            Button btnAgeVerifySubmit = FindViewById<Button>(Resource.Id.btnAgeVerifySubmit);
            btnAgeVerifySubmit.Clickable = true;
            btnAgeVerifySubmit.Invalidate();
            TextView tvAgeVerifyProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyProcessing);
            tvAgeVerifyProcessing.Visibility = ViewStates.Gone;
            TextView tvAgeVerifyError = FindViewById<TextView>(Resource.Id.tvAgeVerifyErrorMessage);
            tvAgeVerifyError.Text = "Unable to verify with information provided.";
            tvAgeVerifyError.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marshals page one's generic error message to the UI thread.
        /// </summary>
        private void FailedSubmission()
        {
            RunOnUiThread(FailedSubmissionUIThread);
        }

        /// <summary>
        /// Leaves submit unclickable. Only the clear button, through ClearFormFields, turns it back
        /// on.
        /// </summary>
        private void FailedSubmissionUIThread()
        {
            Button btnAgeVerifySubmit = FindViewById<Button>(Resource.Id.btnAgeVerifySubmit);
            btnAgeVerifySubmit.Clickable = false;
            btnAgeVerifySubmit.Invalidate();
            TextView tvAgeVerifyProcessing = FindViewById<TextView>(Resource.Id.tvAgeVerifyProcessing);
            tvAgeVerifyProcessing.Visibility = ViewStates.Gone;
            TextView tvAgeVerifyError = FindViewById<TextView>(Resource.Id.tvAgeVerifyErrorMessage);
            tvAgeVerifyError.Text = "Unexpected error occurred.\nPlease try again later.";
            tvAgeVerifyError.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Clears the shared InSubMenu flag before the base handles navigation. The cancel buttons
        /// on both pages come through here.
        /// </summary>
        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        /// <summary>
        /// Calls the service synchronously and reduces its reply to flags: LexId, DiscoveryPassed
        /// from the first product's status, IdentityOccupancyVerified from the item list, and
        /// PrimaryFiveVerified. The sandbox and primary branches differ only in the call, the
        /// response type and the result path.
        /// </summary>
        private InternalInstantVerifyResponse InstantVerify(LexisNexisInstantVerifyRequest instantVerifyRequest)
        {
            InternalInstantVerifyResponse returnResponse = new InternalInstantVerifyResponse();
            // All five start false, so an item missing from the reply counts as failed.
            bool ageVerification = false;
            bool dobFullVerified = false;
            bool dobMonthYearVerified = false;
            bool dobYearVerified = false;
            bool lexIdDeathCheck = false;
            // The branch is chosen from the configured secure web API URL. A development URL uses
            // the sandbox call and its response type.
            if (SharedClient._secureWebApiUrl.Contains("devwebapi.example"))
            {
                //Sandbox
                InstantVerifyRootSandbox instantVerifyResponse = SharedLexisNexisClient.InstantVerifySandbox(instantVerifyRequest).GetAwaiter().GetResult();
                // A null LexID skips all parsing and leaves every flag false. Otherwise
                // Products[0] and Products[1] are indexed directly, so the reply must carry at
                // least two products.
                if (instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerify.InstantVerify.tps_vendor_raw_response.Status.LexID != null)
                {
                    returnResponse.LexId = instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerify.InstantVerify.tps_vendor_raw_response.Status.LexID;
                    if (instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerify.InstantVerify.tps_vendor_raw_response.Products[0].ProductStatus == "pass")
                    {
                        returnResponse.DiscoveryPassed = true;
                    }
                    // Only the item names in the switch are used, and others are ignored. A status
                    // counts only when it equals the lowercase text pass exactly.
                    foreach (TemplateApp.Models.Item item in instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerify.InstantVerify.tps_vendor_raw_response.Products[1].Items)
                    {
                        switch (item.ItemName)
                        {
                            case "Age_Verification":
                                if (item.ItemStatus == "pass")
                                {
                                    ageVerification = true;
                                }
                                break;
                            case "IdentityOccupancyVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    returnResponse.IdentityOccupancyVerified = true;
                                }
                                break;
                            case "DOBFullVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobFullVerified = true;
                                }
                                break;
                            case "DOBMonthYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobMonthYearVerified = true;
                                }
                                break;
                            case "DOBYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobYearVerified = true;
                                }
                                break;
                            case "LexIDDeathMatch":
                                if (item.ItemStatus == "pass")
                                {
                                    lexIdDeathCheck = true;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                //Primary
                InstantVerifyRoot instantVerifyResponse = SharedLexisNexisClient.InstantVerify(instantVerifyRequest).GetAwaiter().GetResult();
                if (instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerify.InstantVerify.tps_vendor_raw_response.Status.LexID != null)
                {
                    returnResponse.LexId = instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerify.InstantVerify.tps_vendor_raw_response.Status.LexID;
                    if (instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerify.InstantVerify.tps_vendor_raw_response.Products[0].ProductStatus == "pass")
                    {
                        returnResponse.DiscoveryPassed = true;
                    }
                    foreach (TemplateApp.Models.Item item in instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerify.InstantVerify.tps_vendor_raw_response.Products[1].Items)
                    {
                        switch (item.ItemName)
                        {
                            case "Age_Verification":
                                if (item.ItemStatus == "pass")
                                {
                                    ageVerification = true;
                                }
                                break;
                            case "IdentityOccupancyVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    returnResponse.IdentityOccupancyVerified = true;
                                }
                                break;
                            case "DOBFullVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobFullVerified = true;
                                }
                                break;
                            case "DOBMonthYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobMonthYearVerified = true;
                                }
                                break;
                            case "DOBYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobYearVerified = true;
                                }
                                break;
                            case "LexIDDeathMatch":
                                if (item.ItemStatus == "pass")
                                {
                                    lexIdDeathCheck = true;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // True only when Age_Verification, all three DOB items and LexIDDeathMatch pass; if
            // any one fails or is absent, the result is false. IdentityOccupancyVerified is
            // reported separately and is not part of this result.
            if (!ageVerification || !dobFullVerified || !dobMonthYearVerified || !dobYearVerified || !lexIdDeathCheck)
            {
                returnResponse.PrimaryFiveVerified = false;
            }
            else
            {
                returnResponse.PrimaryFiveVerified = true;
            }
            return returnResponse;
        }

        /// <summary>
        /// Makes the same reduction as InstantVerify for the SSN request, with one more item,
        /// Ssn4FullNameMatch, setting its own flag. The results sit under InstantID instead of
        /// InstantVerify.
        /// </summary>
        private InternalInstantVerifyResponse InstantVerifySsn4(LexisNexisInstantVerifySsn4Request instantVerifyRequest)
        {
            InternalInstantVerifyResponse returnResponse = new InternalInstantVerifyResponse();
            bool ageVerification = false;
            bool dobFullVerified = false;
            bool dobMonthYearVerified = false;
            bool dobYearVerified = false;
            bool lexIdDeathCheck = false;
            // As in InstantVerify, a development URL picks the sandbox call and its response type.
            if (SharedClient._secureWebApiUrl.Contains("devwebapi.example"))
            {
                //Sandbox
                InstantVerifyLast4SsnRootSandbox instantVerifyResponse = SharedLexisNexisClient.InstantVerifyLast4SsnSandbox(instantVerifyRequest).GetAwaiter().GetResult();
                // A null LexID leaves every flag false, including the name match, so the caller
                // shows the cannot-verify message.
                if (instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerifySSN4.InstantID.tps_vendor_raw_response.Status.LexID != null)
                {
                    returnResponse.LexId = instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerifySSN4.InstantID.tps_vendor_raw_response.Status.LexID;
                    if (instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerifySSN4.InstantID.tps_vendor_raw_response.Products[0].ProductStatus == "pass")
                    {
                        returnResponse.DiscoveryPassed = true;
                    }
                    foreach (TemplateApp.Models.Item item in instantVerifyResponse.integration_hub_results._5dv3b3g5InstantVerifySSN4.InstantID.tps_vendor_raw_response.Products[1].Items)
                    {
                        switch (item.ItemName)
                        {
                            case "Age_Verification":
                                if (item.ItemStatus == "pass")
                                {
                                    ageVerification = true;
                                }
                                break;
                            case "IdentityOccupancyVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    returnResponse.IdentityOccupancyVerified = true;
                                }
                                break;
                            case "DOBFullVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobFullVerified = true;
                                }
                                break;
                            case "DOBMonthYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobMonthYearVerified = true;
                                }
                                break;
                            case "DOBYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobYearVerified = true;
                                }
                                break;
                            case "LexIDDeathMatch":
                                if (item.ItemStatus == "pass")
                                {
                                    lexIdDeathCheck = true;
                                }
                                break;
                            // Sets the flag that separates saving from offering the address
                            // option. It has no effect on PrimaryFiveVerified.
                            case "Ssn4FullNameMatch":
                                if (item.ItemStatus == "pass")
                                {
                                    returnResponse.Ssn4FullNameMatch = true;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                //Primary
                InstantVerifyLast4SsnRoot instantVerifyResponse = SharedLexisNexisClient.InstantVerifyLast4Ssn(instantVerifyRequest).GetAwaiter().GetResult();
                if (instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerifySSN4.InstantID.tps_vendor_raw_response.Status.LexID != null)
                {
                    returnResponse.LexId = instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerifySSN4.InstantID.tps_vendor_raw_response.Status.LexID;
                    if (instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerifySSN4.InstantID.tps_vendor_raw_response.Products[0].ProductStatus == "pass")
                    {
                        returnResponse.DiscoveryPassed = true;
                    }
                    foreach (TemplateApp.Models.Item item in instantVerifyResponse.integration_hub_results._6x1vt4mkInstantVerifySSN4.InstantID.tps_vendor_raw_response.Products[1].Items)
                    {
                        switch (item.ItemName)
                        {
                            case "Age_Verification":
                                if (item.ItemStatus == "pass")
                                {
                                    ageVerification = true;
                                }
                                break;
                            case "IdentityOccupancyVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    returnResponse.IdentityOccupancyVerified = true;
                                }
                                break;
                            case "DOBFullVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobFullVerified = true;
                                }
                                break;
                            case "DOBMonthYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobMonthYearVerified = true;
                                }
                                break;
                            case "DOBYearVerified":
                                if (item.ItemStatus == "pass")
                                {
                                    dobYearVerified = true;
                                }
                                break;
                            case "LexIDDeathMatch":
                                if (item.ItemStatus == "pass")
                                {
                                    lexIdDeathCheck = true;
                                }
                                break;
                            case "Ssn4FullNameMatch":
                                if (item.ItemStatus == "pass")
                                {
                                    returnResponse.Ssn4FullNameMatch = true;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // The same five items decide PrimaryFiveVerified as in InstantVerify. The SSN name
            // match is kept apart, in its own flag.
            if (!ageVerification || !dobFullVerified || !dobMonthYearVerified || !dobYearVerified || !lexIdDeathCheck)
            {
                returnResponse.PrimaryFiveVerified = false;
            }
            else
            {
                returnResponse.PrimaryFiveVerified = true;
            }
            return returnResponse;
        }
    }
}
