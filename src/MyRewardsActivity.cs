/*
 * Shows the signed-in user's rewards card as a barcode with a balance derived from points, or
 * shows a sign-in form when no user is signed in, and handles sign-in, sign-out and
 * account-deletion requests. SetLayout picks the layout from StaticUtilities.UserSignedIn, and it
 * runs on every resume and after each sign-in or sign-out. Sign-in checks and normalizes the typed
 * card number on the UI thread. GetAccountBySignInTask then calls the server on a worker thread
 * and writes the outcome into DeviceSpecRepository keys, and the completion handler reads the
 * UserLoggedIn key back on the UI thread to decide what to show. The two nested dialog managers
 * send their confirmations to SignOut, and the delete one first submits an email request through
 * the server.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Content.Res;
using System.Collections.Generic;
using System.Threading.Tasks;

using TemplateApp.Classes;
using TemplateApp.Models;
using ZXing;
using Android.Graphics;
using TemplateApp.Utilities;
using System.Diagnostics;
using System.Linq;
using TemplateApp.SqliteRepositories;
using TemplateApp.WebClients;
using TemplateApp.SqliteEntities;
using Android.Content.PM;

namespace TemplateApp
{
    /// <summary>
    /// Extends PatronPointsActivity, and uses ShowNoInternetDialog and NavigateUpEventHandler from
    /// it, since neither is declared in this class.
    /// </summary>
    [Activity(Label = "My Rewards", Theme = "@style/AppTheme", ParentActivity = (typeof(MainActivity)), ScreenOrientation = ScreenOrientation.Portrait)]
    public class MyRewardsActivity : PatronPointsActivity
    {
        /// <summary>
        /// Barcode image currently on screen. The activity owns it, so it is disposed before each
        /// replacement in SetLayout and again in OnDestroy.
        /// </summary>
        private Bitmap barcodeBitmap;
        /// <summary>
        /// Null until the first signed-in SetLayout. The buttons that open these dialogs exist only
        /// in the signed-in layout, which is inflated right after both managers are created.
        /// </summary>
        SignOutConfirmationManager signOutManager { get; set; }
        DeleteAccountConfirmationManager deleteAccountManager { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnResume()
        {
            // The layout is rebuilt on every resume rather than once in OnCreate, so the screen
            // matches the current sign-in state each time it comes to the front.
            base.OnResume();
            SetLayout();
        }


        #region resources

        /// <summary>
        /// Releases the barcode bitmap and both dialog managers. The null checks cover an activity
        /// that never reached a signed-in layout.
        /// </summary>
        protected override void OnDestroy()
        {
            barcodeBitmap?.Dispose();
            signOutManager?.Dispose();
            deleteAccountManager?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Replaces the whole content view, so every view lookup and click subscription below
        /// belongs to the newly inflated layout. It is called from OnResume, from the sign-in
        /// completion handler and from SignOut.
        /// </summary>
        private void SetLayout()
        {
            // GetAccountBySignInTask sets this flag on a valid sign-in, and SignOut and failed
            // sign-ins clear it.
            if (StaticUtilities.UserSignedIn)
            {
                // New dialog managers are created on every signed-in layout pass, and they are
                // bound to this activity. The previous pair is released before it is replaced.
                signOutManager?.Dispose();
                deleteAccountManager?.Dispose();
                signOutManager = new SignOutConfirmationManager(this);
                deleteAccountManager = new DeleteAccountConfirmationManager(this);
                SetContentView(Resource.Layout.activity_my_rewards_qr_card);

                // A divider of "0" hides the balance line. The other branch divides by the
                // divider, so this check also keeps that division from hitting zero.
                if (LoadedData.OneStopBucksDivider == "0")
                {
                    FindViewById<TextView>(Resource.Id.txt_syralia_bux).Visibility = ViewStates.Gone;

                }
                else
                {
                    // Integer division of the stored point balance by the divider, so any
                    // remainder is dropped: 2550 points with a divider of 100 shows 25. Both
                    // stored strings must parse as integers, or Convert.ToInt32 throws.
                    var balance = Convert.ToInt32(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardPointBalance").KeyValue) / Convert.ToInt32(LoadedData.OneStopBucksDivider);
                    FindViewById<TextView>(Resource.Id.txt_syralia_bux).Text = $"SYRALIA Bucks: {balance}";
                }

                

                FindViewById<Button>(Resource.Id.btn_signOut).SetTextColor(LoadedData.SignOutTextColor);
                FindViewById<Button>(Resource.Id.btn_signOut).Click += SignOutButton;

                FindViewById<Button>(Resource.Id.btn_delete).SetTextColor(LoadedData.SignOutTextColor);
                FindViewById<Button>(Resource.Id.btn_delete).Click += DeleteAccountButton;


                // The card number is stored encrypted. Without it, the barcode image and number
                // text keep whatever the layout defines.
                if (DeviceSpecRepository.TryGetDeviceSpecValue("UserCardNumber", out string cardNumber))
                {
                    string cnum = StaticUtilities.Decrypt(cardNumber);


                    ImageView imgView = FindViewById<ImageView>(Resource.Id.QrCode);
                    BarcodeWriter barcodeWriter = new BarcodeWriter { Format = BarcodeFormat.CODE_128 };
                    // The decrypted number is kept for the text label, because cnum may be
                    // rewritten below into a different barcode payload.
                    string originalCN = cnum;

                    // Numbers starting with 63 are re-encoded as UPC-A. The digit at index 11
                    // picks between two slices, "4" is put in front and a check digit is appended.
                    // The slices read up to index 17, so the number must be at least 18 characters
                    // long, or Substring throws.
                    if (cnum.StartsWith("63"))
                    {
                        string sans63 = cnum;
                        string checkDigitsAndLast = "";

                        // With 0 at index 11, characters 7 to 10 (4 digits) plus 12 to 17 (6
                        // digits) give 10 digits. The leading "4" makes 11, and the check digit
                        // makes 12.
                        if (Convert.ToInt32(sans63.Substring(11, 1)) == 0) //only 10 digit acct num
                        {
                            string middle = sans63.Substring(7, 4);
                            checkDigitsAndLast = sans63.Substring(12, 6);
                            sans63 = middle + checkDigitsAndLast;
                        }
                        else
                        {
                            // Otherwise characters 7 to 11 (5 digits) plus 13 to 17 (5 digits)
                            // also give 10 digits, so both branches end with the same 12-digit
                            // payload.
                            string middle = sans63.Substring(7, 5);
                            checkDigitsAndLast = sans63.Substring(13, 5);
                            sans63 = middle + checkDigitsAndLast;
                        }
                        sans63 = "4" + sans63;
                        // The check digit is computed over the 11-digit string, including the
                        // leading 4.
                        int luhn = StaticUtilities.GetCheckDigit(sans63);
                        cnum = sans63 + luhn.ToString();

                        barcodeWriter.Format = BarcodeFormat.UPC_A;

                    }
                    else if (cnum.StartsWith("401224"))
                    {
                        // Numbers starting with 401224 keep all their digits and only gain a check
                        // digit before UPC-A encoding. Any other number stays CODE_128 with its
                        // digits unchanged.
                        int luhn = StaticUtilities.GetCheckDigit(cnum);
                        cnum = cnum + luhn.ToString();
                        barcodeWriter.Format = BarcodeFormat.UPC_A;
                    }

                    // The old bitmap is disposed just before the writer creates its replacement,
                    // so only one is held at a time.
                    barcodeBitmap?.Dispose();
                    barcodeBitmap = barcodeWriter.Write(cnum);
                    imgView.SetImageBitmap(barcodeBitmap);


                    // The label shows the decrypted number as stored, not the barcode payload.
                    FindViewById<TextView>(Resource.Id.txt_my_rewards).Text = originalCN;
                }

                // The promo-level check runs only when a car wash card image is configured. It is
                // started without awaiting, so this layout pass finishes while the check talks to
                // the server.
                if (!string.IsNullOrEmpty(LoadedData.CarWashCardImage))
                {
                    CheckAndUpdateUserCarWashPromoLevel();
                }

                Title = $"My Rewards Card";

                StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);
            }
            else
            {
                // Signed-out path: the sign-in form, prefilled with the saved card number when the
                // user chose to save it at the last sign-in.
                SetContentView(Resource.Layout.activity_rewards_login);
                FindViewById<TextView>(Resource.Id.txt_rewards_login_str).Text = LoadedData.RewardsLoginText;
                FindViewById<Button>(Resource.Id.btn_go).Click += RewardsSignInButton;
                FindViewById<Button>(Resource.Id.btn_reg_go).Click += GotoRegisterActivity;

                // SavedCardNumber is written as an empty string when saving was declined, hence
                // the extra emptiness check before decrypting.
                if (DeviceSpecRepository.TryGetDeviceSpecValue("SavedCardNumber", out var savedCardNumber))
                {
                    if (!string.IsNullOrEmpty(savedCardNumber))
                    {
                        FindViewById<EditText>(Resource.Id.txt_card_number).Text = StaticUtilities.Decrypt(savedCardNumber);
                    }
                }

                FindViewById<TextView>(Resource.Id.lbl_register).SetTextColor(LoadedData.TextColorOverBackground);

                FindViewById<CheckBox>(Resource.Id.chk_save_card).SetTextColor(LoadedData.TextColorOverBackground);

                FindViewById<CheckBox>(Resource.Id.chk_save_card).ButtonTintList = ColorStateList.ValueOf(LoadedData.TextColorOverBackground);

                FindViewById<TextView>(Resource.Id.txt_rewards_login_str).SetTextColor(LoadedData.TextColorOverBackground);

                FindViewById<TextView>(Resource.Id.lbl_last_name).SetTextColor(LoadedData.TextColorOverBackground);

                Title = $"Sign In ";
                StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler); 
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Checks and normalizes the typed card number and last name, and collects every failure
        /// into one message label. Only when all checks pass does it start the server sign-in.
        /// </summary>
        private void RewardsSignIn()
        {
            bool isValid = true;

            var lblRewardsSignInMessage = FindViewById<TextView>(Resource.Id.lbl_rewards_sign_in_message);
            var chkSaveCard = (CheckBox)FindViewById(Resource.Id.chk_save_card);

            lblRewardsSignInMessage.Visibility = ViewStates.Visible;
            lblRewardsSignInMessage.Text = "";

            // The configured prefixes arrive as one newline-separated string.
            // StringSplitOptions.None keeps empty entries, and an empty entry matches every number
            // in the StartsWith check below.
            var cardPrefixes = LoadedData.CardPrefix.Split(new string[] { "\n" }, StringSplitOptions.None);

            string cardNumber = FindViewById<EditText>(Resource.Id.txt_card_number).Text;
            string lastName = FindViewById<EditText>(Resource.Id.txt_last_name).Text;

            if (!string.IsNullOrEmpty(cardNumber))
            {
                // Strips surrounding whitespace, dash variants, spaces and parentheses, so a
                // number typed as "(123) 456-7890" becomes "1234567890".
                cardNumber = cardNumber.Trim();
                cardNumber = cardNumber.Replace("—", "");
                cardNumber = cardNumber.Replace("—", "");
                cardNumber = cardNumber.Replace("–", "");
                cardNumber = cardNumber.Replace("-", "");
                cardNumber = cardNumber.Replace(" ", "");
                cardNumber = cardNumber.Replace(")", "");
                cardNumber = cardNumber.Replace("(", "");
            }
            if (!string.IsNullOrEmpty(lastName))
            {
                lastName = lastName.Trim();
            }

            // The card checks stop at the first failure. The last-name check below still runs and
            // appends to the same message.
            if (cardNumber == "")
            {
                lblRewardsSignInMessage.Text = "Number is required";
                isValid = false;
            }
            else if (!StaticUtilities.IsNumeric(cardNumber))
            {
                lblRewardsSignInMessage.Text = "Number is invalid";
                isValid = false;
            }
            else if (cardNumber.Length != 10)
            {
                // A 10-digit number skips the length and prefix checks and goes to the server
                // unchanged. Any other length is reshaped first, and anything past 18 digits is
                // cut off.
                if (cardNumber.Length > 18)
                {
                    cardNumber = cardNumber.Substring(0, 18);
                }

                // For program 676, a 6- or 7-digit entry becomes 14 digits: "1234567" pads to
                // "0001234567" and gains "2030" in front, giving "20300001234567".
                if ((cardNumber.Length == 6 || cardNumber.Length == 7) && StaticUtilities.StaticProgramIdSecondInt == 676)
                {
                    cardNumber = cardNumber.PadLeft(10, '0');
                    cardNumber = "2030" + cardNumber;

                }
                // Any other entry shorter than 10 digits that does not start with 2087 becomes 18
                // digits: "1234567" pads to "001234567" and gains "208700000", giving
                // "208700000001234567". A number already reshaped above is 14 digits long and
                // skips this step.
                if (!cardNumber.StartsWith("2087") && cardNumber.Length < 10)
                {
                    cardNumber = cardNumber.PadLeft(9, '0');
                    cardNumber = "208700000" + cardNumber;
                }

                // The reshaped number must have one of the configured lengths and start with one
                // of the configured prefixes.
                if (!LoadedData.ValidCardLengths.Contains(cardNumber.Length))
                {
                    lblRewardsSignInMessage.Text = "Number is invalid";
                    isValid = false;
                }
                else
                {
                    bool hasValidPrefix = false;

                    foreach (var item in cardPrefixes)
                    {
                        if (cardNumber.StartsWith(item))
                        {
                            hasValidPrefix = true;
                            break;
                        }
                    }

                    if (!hasValidPrefix)
                    {
                        lblRewardsSignInMessage.Text = "Number is invalid";
                        isValid = false;
                    }



                }
            }
            // A last name shorter than two characters after trimming fails. The newline puts this
            // message on its own line below any card message.
            if (string.IsNullOrEmpty(lastName) || lastName.Length < 2)
            {
                if (lblRewardsSignInMessage.Text != "")
                {
                    lblRewardsSignInMessage.Text += "\n";
                }
                lblRewardsSignInMessage.Text += "Last name is invalid";
                isValid = false;
            }

            // The same edit-text views are looked up again as TextView so the normalized values
            // can be written back.
            TextView txtCardNumber = FindViewById<EditText>(Resource.Id.txt_card_number);
            TextView txtLastName = FindViewById<EditText>(Resource.Id.txt_last_name);

            if (isValid)
            {
                // The normalized values go back into the fields, and both the sign-in task and the
                // completion handler read them from there.
                txtCardNumber.Text = cardNumber;
                txtLastName.Text = lastName;


                // Stays visible until the completion handler or the no-connection branch hides it.
                FindViewById<TextView>(Resource.Id.lbl_error_start).Text = "Signing In...";
                FindViewById<TextView>(Resource.Id.lbl_error_start).Visibility = ViewStates.Visible;

                // Without a connection, the progress label is hidden and the no-internet dialog is
                // shown with an empty handler, leaving the form as it is.
                if (StaticUtilities.CheckConnection(this.ApplicationContext))
                {
                    var myTask = GetAccountBySignInTask(txtCardNumber.Text, txtLastName.Text, cardPrefixes, chkSaveCard.Checked);
                    // The continuation runs whether the task completed or faulted. The outcome is
                    // not taken from the task but from the UserLoggedIn key the task writes, which
                    // the completion handler reads on the UI thread.
                    myTask.ContinueWith(t =>
                    {
                        myTask.Dispose();

                        RunOnUiThread(() => {
                            GetAccountBySignInTaskTaskCompleted();
                        });
                    });
                }
                else
                {
                    FindViewById<TextView>(Resource.Id.lbl_error_start).Visibility = ViewStates.Gone;
                    ShowNoInternetDialog((sender, e) => { });
                }
            }
            else
            {
                // Appended after all failure messages, so the label always ends with this line.
                lblRewardsSignInMessage.Text += "\nPlease see below for more information";
            }
        }

        /// <summary>
        /// Runs on the UI thread after the sign-in task. A stored UserLoggedIn of "TRUE" hides both
        /// status labels and calls SetLayout, which then takes the signed-in branch. Any other
        /// value shows the invalid-login message. Exceptions are caught and dropped, so the form
        /// stays on screen.
        /// </summary>
        private void GetAccountBySignInTaskTaskCompleted()
        {
            try
            { 
                DeviceSpec userLoggedInDeviceSpec = DeviceSpecRepository.ReadDeviceSpecByKeyName("UserLoggedIn");
                if (userLoggedInDeviceSpec != null && !string.IsNullOrEmpty(userLoggedInDeviceSpec.KeyValue) && userLoggedInDeviceSpec.KeyValue == "TRUE")
                {
                    var device_id = DeviceSpecRepository.ReadDeviceSpecByKeyName("device_id");
                    if (device_id != null) 
                    { 
                        var DeviceInfo = new DeviceUserInfoModel()                              
                            {
                                CompanyId = StaticUtilities.StaticAccountIdInt,
                                DeviceId = device_id.KeyValue,
                                UserRewardCard = FindViewById<EditText>(Resource.Id.txt_card_number).Text.Trim(),
                                UserLastName = FindViewById<EditText>(Resource.Id.txt_last_name).Text.Trim()
                            };
                    }

                    FindViewById<TextView>(Resource.Id.lbl_rewards_sign_in_message).Visibility = ViewStates.Gone;
                    FindViewById<TextView>(Resource.Id.lbl_error_start).Visibility = ViewStates.Gone;
                    SetLayout();
                }
                else
                {
                    FindViewById<TextView>(Resource.Id.lbl_rewards_sign_in_message).Visibility = ViewStates.Visible;
                    FindViewById<TextView>(Resource.Id.lbl_rewards_sign_in_message).Text = "Invalid login";
                    FindViewById<TextView>(Resource.Id.lbl_rewards_sign_in_message).Text += "\nPlease see below for more information";
                    FindViewById<TextView>(Resource.Id.lbl_error_start).Visibility = ViewStates.Gone;
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs the whole sign-in on a thread-pool thread, so it touches no views. Every result
        /// goes to DeviceSpecRepository and StaticUtilities for the UI thread to read afterwards.
        /// </summary>
        private async Task GetAccountBySignInTask(string cardNumber, string lastName, string[] prefixes, bool saveCardNumber)
        {
            await Task.Run(async () =>
            {
                // GetNumbers runs again here on top of the UI-side normalization, and the length
                // test below uses its result.
                cardNumber = cardNumber.GetNumbers();

                ValidateCardRequest validateCardRequest = new ValidateCardRequest
                {
                    LastName = lastName
                };

                // Numbers longer than 10 digits are sent as CardNumber, with the prefix list
                // narrowed to "2030" when they start with it. Shorter ones, including the 10-digit
                // entries that skipped the checks, are sent as AlternateId with every configured
                // prefix.
                if (cardNumber.Length > 10)
                {
                    validateCardRequest.CardNumber = cardNumber;
                    if (cardNumber.StartsWith("2030"))
                    {
                        validateCardRequest.CardNumberPrefixes = new List<string> { "2030" };
                    }
                }
                else
                {
                    validateCardRequest.AlternateId = cardNumber;


                    List<string> prefixList = new List<string> { };

                    foreach (var prefix in prefixes)
                    {
                        prefixList.Add(prefix);
                    }

                    validateCardRequest.CardNumberPrefixes = prefixList;

                }


                var results = await SharedClient.ValidatePostGresCredentials(validateCardRequest).ConfigureAwait(false);

                // A missing response, or one without a card number, counts as a failed sign-in and
                // clears the stored user data in the else branch.
                if (results != null && !string.IsNullOrEmpty(results.CardNumber))
                {
                    // A points value that is missing or does not parse leaves points at -1. The
                    // sign-in is then treated as failed and the stored user data is cleared.
                    int points = -1;
                    try
                    {
                        points = Convert.ToInt32(results.CurrentPoints);
                    }
                    catch { points = -1; }


                    if (points > -1)
                    {

                        // The card number, card ID and customer ID are stored encrypted, and
                        // SetLayout and SignOut decrypt the card number again when they read it.
                        var encryptedCardNumber = StaticUtilities.Encrypt(results.CardNumber);
                        var encryptedCardId = StaticUtilities.Encrypt(results.CardID);
                        var encryptedCustId = StaticUtilities.Encrypt(results.CustID);


                        // The Saved* keys back the prefilled sign-in form. Declining to save
                        // blanks them rather than leaving an older saved card in place.
                        if (saveCardNumber)
                        {
                            DeviceSpecRepository.UpSertDeviceSpec("SavedCardNumber", encryptedCardNumber);
                            DeviceSpecRepository.UpSertDeviceSpec("SavedCardId", encryptedCardId);
                            DeviceSpecRepository.UpSertDeviceSpec("SavedCustId", encryptedCustId);

                        }
                        else
                        {

                            DeviceSpecRepository.UpSertDeviceSpec("SavedCardNumber", "");
                            DeviceSpecRepository.UpSertDeviceSpec("SavedCardId", "");
                            DeviceSpecRepository.UpSertDeviceSpec("SavedCustId", "");


                        }
                        // This is the key the completion handler reads to decide whether sign-in
                        // succeeded.
                        DeviceSpecRepository.UpSertDeviceSpec("UserLoggedIn", "TRUE");
                        DeviceSpecRepository.UpSertDeviceSpec("UserCardNumber", encryptedCardNumber);
                        DeviceSpecRepository.UpSertDeviceSpec("UserCardId", encryptedCardId);
                        DeviceSpecRepository.UpSertDeviceSpec("UserCustId", encryptedCustId);
                        // The point balance is stored as received. SetLayout divides it by the
                        // configured divider for display.
                        DeviceSpecRepository.UpSertDeviceSpec("UserCardPointBalance", results.CurrentPoints);
                        DeviceSpecRepository.UpSertDeviceSpec("UserCarWashPromoLevel", results.CarWashPromoLevel);

                        // The program ID is looked up with the digits-only number that was sent,
                        // not with the card number the server returned.
                        int programId = await SharedClient.SelectProgramIdByCardNumber(cardNumber).ConfigureAwait(false);
                        DeviceSpecRepository.UpSertDeviceSpec("UserProgramId", programId.ToString());


                        StaticUtilities.UpdateUserAccountInformation(results);
                        // Setting this flag is what makes SetLayout take the signed-in branch.
                        StaticUtilities.UserSignedIn = true;


                        // device_id must exist and parse as an integer here. It becomes the
                        // session ID in the report and the device ID in the loyalty member record.
                        int device_id = Convert.ToInt32(DeviceSpecRepository.ReadDeviceSpecByKeyName("device_id").KeyValue);
                        var ddri = new DigitalDataReportingInfo()
                        {
                            SessionId = device_id.ToString(),
                            Event = "Loyalty Sign In",
                            rdcId = "1",
                            odaId = StaticUtilities.StaticAccountIdString,
                            crmAccountId = StaticUtilities.StaticAccountIdString,
                            PatronPointsLoyaltyId = results.CardNumber,
                            UserLoyaltyId = results.PhoneNumber,
                            BrandName = "",
                            ProgramId = StaticUtilities.StaticProgramIdString,
                            Referrer = "",
                            Channel = "MOBILE APP ANDROID",
                            CreationDateTime = DateTime.Now
                        };

                        // When a sole ODA ID is configured, it replaces rdcId and odaId becomes
                        // "0". Otherwise rdcId stays "1" and odaId is the account ID.
                        if (!string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId))
                        {
                            ddri.rdcId = LoadedData.TalrizoSoleOdaId;
                            ddri.odaId = "0";
                        }

                        SharedClient.UpdateDigitalDataReportingInformation(ddri);




                        var deviceLoyaltyUser = new Models.DeviceLoyaltyMember()
                        {
                            DeviceId = device_id,
                            Active = true,
                            SignInDate = System.DateTime.Now,
                            LoyaltyNumber = results.CardNumber
                        };

                        // The local repository decides whether this card has signed in on this
                        // device before. A known card is signed in again on the server, and an
                        // unknown one is inserted locally and on the server. Both paths then call
                        // UpdateSignInPointsNewMobileApp with the program ID.
                        try
                        {
                            if (DeviceLoyaltyMemberRepository.UserExists(results.CardNumber)) //update 
                            {
                                SharedClient.SignInDeviceLoyaltyMember(deviceLoyaltyUser);                              
                                SharedClient.UpdateSignInPointsNewMobileApp(deviceLoyaltyUser, programId);
                            }
                            else //insert
                            {
                                DeviceLoyaltyMemberRepository.Insert(new SqliteEntities.DeviceLoyaltyMember()
                                {
                                    LoyaltyNumber = results.CardNumber
                                });


                                SharedClient.InsertDeviceLoyaltyMember(deviceLoyaltyUser);
                                SharedClient.UpdateSignInPointsNewMobileApp(deviceLoyaltyUser,programId);                               
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures in the loyalty member calls are printed only when a
                            // debugger is attached, and they do not undo the sign-in keys written
                            // above.
                            if (Debugger.IsAttached)
                            {
                                Console.WriteLine(ex);
                            }
                        }
                    }
                    else //error
                    {
                        // A card returned without a usable point balance clears every User* key
                        // and the signed-in flag, but keeps the Saved* keys used to prefill the
                        // form.
                        DeviceSpecRepository.UpSertDeviceSpec("UserLoggedIn", "FALSE");
                        DeviceSpecRepository.UpSertDeviceSpec("UserCardNumber", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserCardId", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserCustId", "");

                        DeviceSpecRepository.UpSertDeviceSpec("UserCardPointBalance", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserEmailAddress", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserFirstName", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserLastName", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserGender", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserAddress", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserCity", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserState", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserZipCode", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserPhoneNumber", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserBirthDate", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserSendSMS", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserSendEmail", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserProgramId", "");
                        DeviceSpecRepository.UpSertDeviceSpec("UserCarWashPromoLevel", "");

                        StaticUtilities.UserSignedIn = false;
                    }

                }
                else
                {
                    // Same clearing as the unusable-points branch above.
                    DeviceSpecRepository.UpSertDeviceSpec("UserLoggedIn", "FALSE");
                    DeviceSpecRepository.UpSertDeviceSpec("UserCardNumber", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserCardId", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserCustId", "");

                    DeviceSpecRepository.UpSertDeviceSpec("UserCardPointBalance", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserEmailAddress", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserFirstName", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserLastName", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserGender", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserAddress", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserCity", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserState", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserZipCode", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserPhoneNumber", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserBirthDate", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserSendSMS", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserSendEmail", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserProgramId", "");
                    DeviceSpecRepository.UpSertDeviceSpec("UserCarWashPromoLevel", "");


                    StaticUtilities.UserSignedIn = false;

                }
            });
        }

        /// <summary>
        /// Tells the server the member signed out when both the card number and the device ID are
        /// stored. Locally it clears only the login flag, the card number and the point balance,
        /// and calls ClearUserAccountInformation; the other User* keys are not touched here. The
        /// Saved* keys stay, so the form SetLayout shows is prefilled if the user saved the card.
        /// </summary>
        private void SignOut()
        {
            if (DeviceSpecRepository.TryGetDeviceSpecValue("UserCardNumber", out var savedCardNumber) && DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out var savedDeviceId))
            {
                // device_id must parse as an integer, or int.Parse throws before any local state
                // is cleared.
                SharedClient.SignOutDeviceLoyaltyMember(new Models.DeviceLoyaltyMember() {
                    DeviceId = int.Parse(savedDeviceId),
                    Active = true,
                    LoyaltyNumber = StaticUtilities.Decrypt(savedCardNumber)
                });
            }

            DeviceSpecRepository.UpSertDeviceSpec("UserLoggedIn", "FALSE");
            DeviceSpecRepository.UpSertDeviceSpec("UserCardNumber", "");
            DeviceSpecRepository.UpSertDeviceSpec("UserCardPointBalance", "");

            StaticUtilities.ClearUserAccountInformation();
            StaticUtilities.UserSignedIn = false;

            SetLayout();
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Both managers are set by the time these handlers can fire, because the buttons exist
        /// only in the signed-in layout, which is inflated right after the managers are created.
        /// </summary>
        private void SignOutButton(object sender, EventArgs e) => signOutManager.ShowDialog();
        private void DeleteAccountButton(object sender, EventArgs e) => deleteAccountManager.ShowDialog();
        private void RewardsSignInButton(object sender, EventArgs e) => RewardsSignIn();
        /// <summary>
        /// The intent is disposed once StartActivity has been called on it.
        /// </summary>
        private void GotoRegisterActivity(object sender, EventArgs e) { using (var intent = new Intent(this, typeof(RegisterActivity))) { intent.AddFlags(ActivityFlags.NewTask); StartActivity(intent); } }

        #endregion

        /// <summary>
        /// Confirmation dialog for signing out. Confirming calls SignOut on the owning activity
        /// through the context the base class holds.
        /// </summary>
        private class SignOutConfirmationManager : ConfirmationDialogManager
        {
            public SignOutConfirmationManager(MyRewardsActivity context) : base(context)
            {
                WarningText = "Really Sign Out?";
                ConfirmationText = "Yes";
                CancelText = "No";
            }

            public override void Confirm() => ((MyRewardsActivity)context).SignOut();
        }
        /// <summary>
        /// Confirmation dialog for deleting the account. Confirming submits a delete request as an
        /// email through the server and signs out only if the server accepts it.
        /// </summary>
        private class DeleteAccountConfirmationManager : ConfirmationDialogManager
        {
            public DeleteAccountConfirmationManager(MyRewardsActivity context) : base(context)
            {
                WarningText = "Really Delete Account?" + "\n---\nPlease allow one (1) business day for system to be updated.";
                ConfirmationText = "Yes";
                CancelText = "No";
            }

            /// <summary>
            /// Declared async void, so every failure must be handled inside. A missing connection
            /// and any exception, including a rejected email, each end in an alert with only an OK
            /// button, and the user stays signed in.
            /// </summary>
            public override async void Confirm()
            {
                try
                {
                    if (StaticUtilities.CheckConnection(context))
                    {
                        string cardNumber = "";
                        string phoneNumber = "";
                        string userName = "";
                        string email = "";
                        // Only the card number is decrypted; phone number, last name and email are
                        // used as stored. Each out argument overwrites its empty initial value, so
                        // only cardNumber keeps "" when its key is missing.
                        if (DeviceSpecRepository.TryGetDeviceSpecValue("UserCardNumber", out var encryptedCardNumber))
                        {
                            cardNumber = StaticUtilities.Decrypt(encryptedCardNumber);
                        }
                        DeviceSpecRepository.TryGetDeviceSpecValue("UserPhoneNumber", out phoneNumber);
                        DeviceSpecRepository.TryGetDeviceSpecValue("UserLastName", out userName);
                        DeviceSpecRepository.TryGetDeviceSpecValue("UserEmailAddress", out email); 

                        string lines = "Please update the above loyalty account as deleted";
                        var recipientAddress = "support@rewards.example";
                        // With a debugger attached, the request goes to a development recipient,
                        // the body ends with " in DEV." and the subject gets a " - DEV" suffix.
                        // Otherwise the body ends with a plain period.
                        if (Debugger.IsAttached)
                        {
                            recipientAddress = "developer@rewards.example";

                            lines += " in DEV.";
                        }
                        else
                        {
                            lines += ".";
                        }
                        DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out var deviceId);

                        // The body lists the package, device ID, app version, account ID and user
                        // details, one per line, followed by a blank line and the request line.
                        string bodyText =
                            "Application Package: " + StaticUtilities.StaticSharedStorageName + "\n" +
                            "Device ID: " + deviceId + "\n" +
                            "App Version: " + StaticUtilities.AppVersion + "\n" +
                            "Account ID: " + StaticUtilities.StaticAccountIdString + "\n" +
                            "Card Number: " + cardNumber + "\n" +
                            "Alternate ID: " + phoneNumber + "\n" +
                            "Email: " + email + "\n" +
                            "Last Name: " + userName + "\n" +
                            "\n" +
                            lines;

                        var emailModel = new Email()
                        {
                            DeviceId = deviceId,
                            UserName = userName,
                            UserPhone = phoneNumber,
                            UserEmail = email,
                            EmailType = 10,
                            CompanyId = StaticUtilities.StaticAccountIdInt,
                            RecipientAddress = recipientAddress,
                            SenderAddress = "support@rewards.example",
                            SubjectLine = "User Delete Account Request via Mobile App",
                            BodyText = bodyText
                        };

                        if (Debugger.IsAttached)
                        {
                            emailModel.SubjectLine += " - DEV";
                        }

                        // The toast and the sign-out wait for the server to take the email. A
                        // failure ends in the catch below, and the user stays signed in.
                        if (!await SharedClient.InsertEmail(emailModel))
                        {
                            throw new InvalidOperationException("Delete request not recorded");
                        }
                        // Clearing the saved card number means the sign-in form shown after
                        // SignOut starts empty.
                        DeviceSpecRepository.UpSertDeviceSpec("SavedCardNumber", "");
                        Toast.MakeText(context, "Delete Request Submitted", ToastLength.Long).Show();

                        ((MyRewardsActivity)context).SignOut();
                    }
                    else
                    {
                        // No connection: no request is sent, and the user stays signed in.
                        var builder = new AlertDialog.Builder(context);
                        var alert = builder.Create();
                        alert.SetMessage("Unable to send delete request at this time. Please check Internet access.");
                        alert.SetButton("OK", (c, ev) => { });
                        alert.Show();
                    }
                }
                catch
                {
                    var builder = new AlertDialog.Builder(context);
                    var alert = builder.Create();
                    alert.SetMessage("Unable to send delete request at this time. Please try again later.");
                    alert.SetButton("OK", (c, ev) => { });
                    alert.Show();
                }
            }
        }


        /// <summary>
        /// Checks the signed-in card with the server again to pick up a changed car wash promo
        /// level, stores that level, and shows the car wash card image once the level is 10 or
        /// more. After the awaited call it continues off the UI thread, which is why the image is
        /// set through MainThread.BeginInvokeOnMainThread.
        /// </summary>
        private async Task CheckAndUpdateUserCarWashPromoLevel()
        {

            var cardPrefixes = LoadedData.CardPrefix.Split(new string[] { "\n" }, StringSplitOptions.None);

            DeviceSpecRepository.TryGetDeviceSpecValue("UserLastName", out var lastName);
            // The stored number is decrypted and reduced to digits, then sent as CardNumber or
            // AlternateId by the same length rule GetAccountBySignInTask uses.
            DeviceSpecRepository.TryGetDeviceSpecValue("UserCardNumber", out var cardNumber);
            string UserCardNumberUnencrypted = StaticUtilities.Decrypt(cardNumber);
            UserCardNumberUnencrypted = UserCardNumberUnencrypted.GetNumbers();


            ValidateCardRequest validateCardRequest = new ValidateCardRequest
            {
                LastName = lastName
            };

            if (UserCardNumberUnencrypted.Length > 10)
            {
                validateCardRequest.CardNumber = UserCardNumberUnencrypted;
                if (UserCardNumberUnencrypted.StartsWith("2030"))
                {
                    validateCardRequest.CardNumberPrefixes = new List<string> { "2030" };
                }
            }
            else
            {
                validateCardRequest.AlternateId = UserCardNumberUnencrypted;

                List<string> prefixList = new List<string> { };
                foreach (var prefix in cardPrefixes)
                {
                    prefixList.Add(prefix);
                }
                validateCardRequest.CardNumberPrefixes = prefixList;
            }

            CardMemberUser results = await SharedClient.ValidatePostGresCredentials(validateCardRequest).ConfigureAwait(false);

            // An empty stored level, as written when the server sent none, counts as 0.
            Int32.TryParse(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCarWashPromoLevel").KeyValue, out int currentPromoLevel);


            // The stored level is overwritten only when the server sends a value that parses and
            // differs. With 3 stored, a received "4" writes "4", while a received "" or a
            // non-number leaves 3.
            if (results != null && !string.IsNullOrEmpty(results.CarWashPromoLevel))
            {

                int level = -1;
                try
                {
                    level = Convert.ToInt32(results.CarWashPromoLevel);
                }
                catch { level = -1; }

                //if its a new level
                if (level > -1 && currentPromoLevel != level)
                {
                    DeviceSpecRepository.UpSertDeviceSpec("UserCarWashPromoLevel", results.CarWashPromoLevel);
                }
            }


            try
            {
                // Reads the stored level again, so a level written just above counts. A stored
                // empty string makes Convert.ToInt32 throw; the catch below absorbs it, and no
                // image is shown.
                int new_currentPromoLevel = Convert.ToInt32(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCarWashPromoLevel").KeyValue.ToString());

                // A level of 10 or more loads the configured image into img_car_wash_card. A level
                // of 9 or less leaves the view unchanged.
                if (new_currentPromoLevel >= 10 && !string.IsNullOrEmpty(LoadedData.CarWashCardImage))
                {
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        FindViewById<ImageView>(Resource.Id.img_car_wash_card).ApplyWebImage(LoadedData.CarWashCardImage, true, 1024, 644);
                    });
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }

        }
    }
}
