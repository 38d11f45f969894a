/*
 * Runs the registration screen. LoadActivityContent builds the form, hides or stars fields from
 * the InputValidator.InputField settings that GetDataForActivity loads, and wires the submit
 * button. On submit, the input is read and validated on a background task and sent to one of two
 * signup calls. The first returned row then decides success: the card is checked against the
 * credential service, the user is signed in through DeviceSpecRepository, reporting and
 * device-member records are sent, signup points may be posted and a notification email queued. The
 * failMessage field is shared between that background work and FailedRegisterUiThread, which shows
 * it and re-enables the button.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using TemplateApp.Models;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using ProfileInput = TemplateApp.Models.ProfileInput;

namespace TemplateApp
{
    /// <summary>
    /// Orientation is locked to portrait, and MainActivity is declared as the parent, although the
    /// Home item is handled by OnOptionsItemSelected closing this activity.
    /// </summary>
    [Activity(Label = "RegisterActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RegisterActivity : NeedsInternetActivity
    {
        /// <summary>
        /// Holds the reason for the current failed attempt. It is written by InputValidator through
        /// a ref argument and by each failure branch, and read later on the UI thread by
        /// FailedRegisterUiThread.
        /// </summary>
        private string failMessage;

        protected override string PageTitle => "Register";

        /// <summary>
        /// The action bar's Home item just finishes this activity. Every other item falls through
        /// to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Click handler attached in LoadActivityContent. It ignores its arguments and starts the
        /// async submission without waiting for it.
        /// </summary>
        private void SubmitRegisterInformationButton(object sender, EventArgs e)
        {
            SubmitRegisterInformation();
        }

        /// <summary>
        /// Being async void, this method returns to the click handler at the first await.
        /// Exceptions from the awaited task are caught by the catch below, so they never escape to
        /// the caller.
        /// </summary>
        private async void SubmitRegisterInformation()
        {
            // The button is disabled and relabelled before any work starts, so repeated taps
            // cannot start a second registration. Only FailedRegisterUiThread makes it clickable
            // again; success leaves it disabled.
            FindViewById<Button>(Resource.Id.RegSubmitButton).Clickable = false;
            FindViewById<Button>(Resource.Id.RegSubmitButton).Text = "Registering...";
            FindViewById<Button>(Resource.Id.RegSubmitButton).Invalidate();

            try
            {
                await Task.Run(async () =>
                {
                    // Each field's text is trimmed. The null-conditional leaves a null Text as
                    // null instead of throwing.
                    var cardNum = FindViewById<TextView>(Resource.Id.RegCardNum).Text?.Trim();
                    var email = FindViewById<TextView>(Resource.Id.RegEmail).Text?.Trim();
                    var firstN = FindViewById<TextView>(Resource.Id.RegFirstName).Text?.Trim();
                    var lastN = FindViewById<TextView>(Resource.Id.RegLastName).Text?.Trim();
                    var gender = "";
                    var addr1 = FindViewById<TextView>(Resource.Id.RegAddr1).Text?.Trim();
                    var city = FindViewById<TextView>(Resource.Id.RegCity).Text?.Trim();
                    var state = FindViewById<TextView>(Resource.Id.RegState).Text?.Trim();
                    var zip = FindViewById<TextView>(Resource.Id.RegZip).Text?.Trim();
                    var phoneNumber = FindViewById<TextView>(Resource.Id.RegPhone).Text?.Trim();
                    var bd = FindViewById<TextView>(Resource.Id.RegBirthDay).Text?.Trim();
                    var bm = FindViewById<TextView>(Resource.Id.RegBirthMonth).Text?.Trim();
                    var prof = new ProfileInput()
                    {
                        CardNumber = cardNum,
                        Email = email,
                        FirstName = firstN,
                        LastName = lastN,
                        Gender = gender,
                        Address = addr1,
                        City = city,
                        State = state,
                        Zip = zip,
                        PhoneNumber = phoneNumber,
                        BirthDay = bd,
                        BirthMonth = bm
                    };
                    // Cleared at the start of every attempt so an earlier attempt's message cannot
                    // be shown again. Both failMessage and tgtProgramId are passed by ref, so the
                    // validator can set the failure reason and can change the program the user is
                    // signed up for.
                    failMessage = "";
                    //Get the program Id that we are going to sign up the user for, this starts as the hard-wired progIdInt from StaticUtilities for the initial registration
                    var tgtProgramId = StaticUtilities.StaticProgramIdInt;
                    //ValidateInputs
                    var valid = InputValidator.InputIsValid(prof, ref failMessage, ref tgtProgramId);
                    // finish inputting register information
                    if (valid)
                    {
                        // The birthday is sent as MM/DD, built only when both day and month are
                        // given. For example, bm "3" and bd "7" become "03/07". If either part is
                        // empty, the birthday stays an empty string.
                        var bday = "";
                        if (!string.IsNullOrEmpty(bd) && !string.IsNullOrEmpty(bm))
                        {
                            bday = (bm.PadLeft(2, '0')) + "/" + (bd.PadLeft(2, '0'));
                        }

                        // The signup request always sets AcceptsEmails and AcceptsTexts to "N".
                        // The program id is the one the validator may have changed.
                        var urlInfo = new ExternalSignup()
                        {
                            CardNumber = cardNum,
                            ProgramId = tgtProgramId,
                            Email = email,
                            FirstName = firstN,
                            LastName = lastN,
                            Address = addr1,
                            City = city,
                            State = state,
                            Zip = zip,
                            PhoneNumber = phoneNumber,
                            Birthday = bday,
                            AcceptsEmails = "N",
                            AcceptsTexts = "N"
                        };
                        // With no card number, GenerateCardSignup is called; otherwise
                        // RegisterCardSignup is called with the entered card. Either way the
                        // result is a table, and only its first row is used.
                        var result = string.IsNullOrEmpty(cardNum)
                            ? await SharedClient.GenerateCardSignup(urlInfo).ConfigureAwait(false)
                            : await SharedClient.RegisterCardSignup(urlInfo).ConfigureAwait(false);
                        // A null or empty table is treated as a general failure with a support
                        // message.
                        if (result == null || result.Rows.Count == 0)
                        {
                            valid = false;
                            failMessage = "Failed to Register\nPlease Contact Customer Support";
                        }
                        else
                        {
                            DataRow oneRow = result.Rows[0];
                            // The row's error_message is compared to SUCCESS after ToUpper, so
                            // case does not matter. Any other text is shown to the user as the
                            // failure reason in the else branch.
                            if (oneRow["error_message"].ToString().ToUpper() == "SUCCESS")
                            {
                                // Blocks this background thread until the credential check
                                // returns. It uses the card_num from the server row, which may be
                                // a newly generated number, with the last name the user typed.
                                // Success needs a non-empty CardNumber in the response.
                                var results = SharedClient.ValidatePostGresCredentials(
                                    new ValidateCardRequest()
                                    {
                                        CardNumber = oneRow["card_num"].ToString(),
                                        LastName = lastN
                                    }).GetAwaiter().GetResult();
                                if (results != null && !string.IsNullOrEmpty(results.CardNumber))
                                {
                                    Succeeded(results, oneRow, tgtProgramId);
                                }
                                else
                                {
                                    valid = false;
                                    failMessage = "Registration Failed, Contact Support";
                                }
                            }
                            else
                            {
                                valid = false;
                                failMessage = oneRow["error_message"].ToString();
                            }
                        }
                    }

                    // This is the single failure exit for a validation failure and for every
                    // server-side failure above. The success path never reaches FailedRegister.
                    if (!valid)
                    {
                        FailedRegister();
                    }
                });
            }
            catch
            {
                // Catches an exception thrown anywhere in the task, including inside Succeeded
                // after sign-in has begun. It replaces whatever message was set before.
                failMessage = "Registration Failed, Contact Support";
                FailedRegister();
            }


        }

        /// <summary>
        /// Runs on the background task. In order, it posts the UI update, signs the user in,
        /// finishes the activity, then posts signup points and queues the email. The card number
        /// comes from the server row rather than from userData.
        /// </summary>
        private void Succeeded(CardMemberUser userData, DataRow oneRow, int tgtProgramId)
        {
            //On a successful login, navigate to the Main Activity
            var cardNumber = oneRow["card_num"].ToString();

            // The UI changes are posted to the UI thread because this method runs on the
            // background task.
            RunOnUiThread(SucceededUiThread);

            var saveCardNumber = true;
            SignInUser(saveCardNumber, userData, cardNumber);

            // Finish only asks the activity to close. This method keeps running the points and
            // email steps below it.
            Finish(); //We are done with any processing here
           
            // Blocks until the signup points for the registered program are fetched. A transaction
            // is inserted only when points is above zero, dated today in yyyy-MM-dd form, with
            // store_id and card_id sent as the literal text "NULL".
            var signUpPointsInfo = SharedClient.GetSignupPoints(tgtProgramId).GetAwaiter().GetResult();
            if (signUpPointsInfo.points > 0)
            {
                var now = DateTime.Now;
                SharedClient.InsertTransAdd(new TransAdd()
                {
                    store_id = "NULL",
                    trans_type_id = "1",
                    trans_date = now.ToString("yyyy-MM-dd"),
                    card_id = "NULL",
                    card_num = cardNumber,
                    sale_amount = "0.00",
                    points = (signUpPointsInfo.points).ToString(),
                    trans_desc = signUpPointsInfo.trans_desc
                });
            }

            // The notification email is built only when a registration recipient address is
            // configured. The device id is read from local storage for both the body and the
            // model.
            if (!string.IsNullOrEmpty(LoadedData.RegistrationEmail))
            {
                DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out string deviceId);
                var emailBody =
                    $"Device ID: {deviceId}\nApp Version: {StaticUtilities.AppVersion}\n" +
                    $"Account ID: {StaticUtilities.StaticAccountIdString}\nName: {userData.FirstName} {userData.LastName}\n" +
                    $"Phone: {userData.PhoneNumber}\nEmail: {userData.Email}\nCard Number: {userData.CardNumber}";

                // Once built, the model is sent by a Task.Run that is not awaited. Failures in
                // that send do not reach the catch in SubmitRegisterInformation.
                var emailModel = new Email()
                {
                    DeviceId = deviceId,
                    UserName = userData.LastName,
                    UserPhone = userData.PhoneNumber,
                    UserEmail = userData.Email,
                    EmailType = 4,
                    CompanyId = StaticUtilities.StaticAccountIdInt,
                    SenderAddress = "cs@loyalty.example",
                    RecipientAddress = LoadedData.RegistrationEmail,
                    BccAddress = LoadedData.RegistrationBccEmail,
                    SubjectLine = "Loyalty Registration via Mobile App",
                    BodyText = emailBody
                };

                //send registration notification email
                Task.Run(() => SharedClient.InsertEmail(emailModel));
            }
        }

        /// <summary>
        /// Keeps the button disabled and changes its label while the rest of the success path runs.
        /// It shows a confirmation toast.
        /// </summary>
        private void SucceededUiThread()
        {
            FindViewById<Button>(Resource.Id.RegSubmitButton).Clickable = false;
            FindViewById<Button>(Resource.Id.RegSubmitButton).Text = "Signing In...";
            Toast.MakeText(this.ApplicationContext, "Registered Account", ToastLength.Long).Show();
            FindViewById<Button>(Resource.Id.RegSubmitButton).Invalidate();
        }

        //Need to update both the DeviceSpec table and the DeviceLoyaltyMember table
        private void SignInUser(bool saveCardNumber, CardMemberUser results, string cardNumber)
        {
            // The card number, card id and customer id are encrypted once. The same encrypted
            // values are stored under both the Saved* keys and the User* session keys.
            var savedCardNumber = StaticUtilities.Encrypt(results.CardNumber);
            var savedCardId = StaticUtilities.Encrypt(results.CardID);
            var savedCustId = StaticUtilities.Encrypt(results.CustID);

            // When saveCardNumber is false, the Saved* keys are overwritten with empty strings, so
            // a previously remembered card is cleared. The User* session keys below are written in
            // both cases.
            if (saveCardNumber)
            {
                DeviceSpecRepository.UpSertDeviceSpec("SavedCardNumber", savedCardNumber);
                DeviceSpecRepository.UpSertDeviceSpec("SavedCardId", savedCardId);
                DeviceSpecRepository.UpSertDeviceSpec("SavedCustId", savedCustId);
            }
            else
            {
                DeviceSpecRepository.UpSertDeviceSpec("SavedCardNumber", "");
                DeviceSpecRepository.UpSertDeviceSpec("SavedCardId", "");
                DeviceSpecRepository.UpSertDeviceSpec("SavedCustId", "");
            }

            DeviceSpecRepository.UpSertDeviceSpec("UserLoggedIn", "TRUE");
            DeviceSpecRepository.UpSertDeviceSpec("UserCardNumber", savedCardNumber);
            DeviceSpecRepository.UpSertDeviceSpec("UserCardId", savedCardId);
            DeviceSpecRepository.UpSertDeviceSpec("UserCustId", savedCustId);
            DeviceSpecRepository.UpSertDeviceSpec("UserCardPointBalance", results.CurrentPoints);
            DeviceSpecRepository.UpSertDeviceSpec("UserCarWashPromoLevel", results.CarWashPromoLevel);

            // Blocks on a server lookup of the program for this card. The value is stored locally
            // as text and also passed to the sign-in points update further down.
            var programId = SharedClient.SelectProgramIdByCardNumber(cardNumber).GetAwaiter().GetResult();
            DeviceSpecRepository.UpSertDeviceSpec("UserProgramId", programId.ToString());

            StaticUtilities.UpdateUserAccountInformation(results);

            StaticUtilities.UserSignedIn = true;

            // The locally stored device_id is parsed as an integer. It serves as the reporting
            // session id and as the DeviceId of the loyalty member record.
            int deviceId = Convert.ToInt32(DeviceSpecRepository.ReadDeviceSpecByKeyName("device_id").KeyValue);

            var ddReportingInfo = new DigitalDataReportingInfo();
            ddReportingInfo.SessionId = deviceId.ToString();
            ddReportingInfo.Event = "Registered";
            ddReportingInfo.rdcId = "1";
            ddReportingInfo.odaId = StaticUtilities.StaticAccountIdString;
            // By default rdcId is "1" and odaId is the account id. When TalrizoSoleOdaId is set,
            // rdcId takes its value and odaId becomes "0".
            if (!string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId))
            {
                ddReportingInfo.rdcId = LoadedData.TalrizoSoleOdaId;
                ddReportingInfo.odaId = "0";
            }
            ddReportingInfo.crmAccountId = StaticUtilities.StaticAccountIdString;
            ddReportingInfo.PatronPointsLoyaltyId = results.CardNumber;
            ddReportingInfo.UserLoyaltyId = results.PhoneNumber;
            ddReportingInfo.BrandName = "";
            ddReportingInfo.ProgramId = StaticUtilities.StaticProgramIdString;
            ddReportingInfo.Referrer = "";
            ddReportingInfo.Channel = "MOBILE APP ANDROID";
            ddReportingInfo.CreationDateTime = DateTime.Now;

            // The same reporting object is sent twice: first as a Registered event, then with the
            // event changed to Loyalty Sign In and a fresh timestamp.
            SharedClient.UpdateDigitalDataReportingInformation(ddReportingInfo);

            ddReportingInfo.Event = "Loyalty Sign In";
            ddReportingInfo.CreationDateTime = DateTime.Now;

            SharedClient.UpdateDigitalDataReportingInformation(ddReportingInfo);


            //Now let's update the DeviceLoyaltyMember table
            var deviceLoyaltyMember = new Models.DeviceLoyaltyMember()
            {
                DeviceId = deviceId,
                Active = true,
                SignInDate = DateTime.Now,
                LoyaltyNumber = results.CardNumber
            };

            // Any exception in this block is swallowed and only printed when a debugger is
            // attached. A failure here therefore still leaves the registration treated as a
            // success.
            try
            {
                // If the local repository already has this card, only the server sign-in is
                // recorded. Otherwise a local row is inserted first, then the server record. Both
                // branches finish with the sign-in points update for the looked-up program.
                if (DeviceLoyaltyMemberRepository.UserExists(results.CardNumber))
                {
                    SharedClient.SignInDeviceLoyaltyMember(deviceLoyaltyMember);
                    SharedClient.UpdateSignInPointsNewMobileApp(deviceLoyaltyMember, programId);
                }
                else
                {
                    DeviceLoyaltyMemberRepository.Insert(new SqliteEntities.DeviceLoyaltyMember() { LoyaltyNumber = results.CardNumber });
                    SharedClient.InsertDeviceLoyaltyMember(deviceLoyaltyMember);
                    SharedClient.UpdateSignInPointsNewMobileApp(deviceLoyaltyMember, programId);
                }
            }

            catch (Exception ex)
            {
                //This is just for debugging
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// May be called from the background task, so the UI work is posted to the UI thread.
        /// </summary>
        private void FailedRegister()
        {
            RunOnUiThread(FailedRegisterUiThread);
        }

        /// <summary>
        /// Restores the button's label and clickability. It shows failMessage as it stands when
        /// this runs on the UI thread.
        /// </summary>
        private void FailedRegisterUiThread()
        {
            FindViewById<Button>(Resource.Id.RegSubmitButton).Clickable = true;
            FindViewById<Button>(Resource.Id.RegSubmitButton).Text = "REGISTER";
            Toast.MakeText(this.ApplicationContext, failMessage, ToastLength.Long).Show();
            FindViewById<Button>(Resource.Id.RegSubmitButton).Invalidate();
        }

        /// <summary>
        /// The card number field uses a fixed visible, optional setting. The other fields use the
        /// flags loaded into InputValidator.InputField. A grouping container is removed only when
        /// every field in it is hidden.
        /// </summary>
        private void ApplyHiddenAndRequiredFields()
        {
            FindViewById<TextView>(Resource.Id.textView2)?.SetTextColor(LoadedData.TextColorOverBackground);
            //Loyalty Information by default is visible and not required
            var field = new RegistrationField()
            {
                IsVisible = true,
                IsRequired = false
            };

            ApplyHiddenAndRequiredField(field, Resource.Id.RegCardNum);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.EmailAddress], Resource.Id.RegEmail);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.FirstName], Resource.Id.RegFirstName);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.LastName], Resource.Id.RegLastName);

            // The whole birthday row is removed only when both day and month are hidden. Each
            // field is still processed individually afterwards.
            if (!InputValidator.InputField[InputValidator.ReqType.BirthDay].IsVisible && !InputValidator.InputField[InputValidator.ReqType.BirthMonth].IsVisible)
            {
                FindViewById(Resource.Id.birthdayList).Visibility = ViewStates.Gone;
            }
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.BirthDay], Resource.Id.RegBirthDay);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.BirthMonth], Resource.Id.RegBirthMonth);

            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.Address1], Resource.Id.RegAddr1);

            if (!InputValidator.InputField[InputValidator.ReqType.City].IsVisible && !InputValidator.InputField[InputValidator.ReqType.State].IsVisible && !InputValidator.InputField[InputValidator.ReqType.ZipCode].IsVisible)
            {
                FindViewById(Resource.Id.cityStateZipLayout).Visibility = ViewStates.Gone;
            }

            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.City], Resource.Id.RegCity);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.State], Resource.Id.RegState);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.ZipCode], Resource.Id.RegZip);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.PhoneNumber], Resource.Id.RegPhone);
        }

        /// <summary>
        /// A required field gets " *" appended to its hint. An invisible field is set to Gone, so
        /// it takes no layout space. Both rules can apply to the same field.
        /// </summary>
        private void ApplyHiddenAndRequiredField(RegistrationField field, int fieldId)
        {
            if (field.IsRequired)
            {
                FindViewById<EditText>(fieldId).Hint += " *";
            }

            if (!field.IsVisible)
            {
                FindViewById(fieldId).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Loads the registration field settings that ApplyHiddenAndRequiredFields reads through
        /// InputValidator.InputField.
        /// </summary>
        protected override async Task GetDataForActivity()
        {
            await DataLoader.LoadRegistrationFields().ConfigureAwait(false);
        }

        /// <summary>
        /// The layout is set first because every FindViewById call after it depends on it. Field
        /// visibility is applied before the submit handler is attached.
        /// </summary>
        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.ActivityRegister);

            Title = "Register";

            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);

            ApplyHiddenAndRequiredFields();

            // For accounts without cards, the card number field is hidden after the general field
            // rules run. The user cannot enter a number, so submission takes the
            // GenerateCardSignup path.
            if (LoadedData.AccountHasCards == false)
            {
                FindViewById(Resource.Id.RegCardNum).Visibility = ViewStates.Gone;
            }
            // The handler is attached here. Each call to this method adds another subscription to
            // the same button.
            FindViewById<Button>(Resource.Id.RegSubmitButton).Click += SubmitRegisterInformationButton;
        }
    }
}
