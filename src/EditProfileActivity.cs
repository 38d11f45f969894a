/*
 * Lets the user edit stored profile details and send them to the server. GetDataForActivity loads
 * registration-field settings and customer information in parallel. LoadActivityContent then hides
 * or stars inputs based on those settings, prefills them from the stored account and wires the
 * update button. Tapping the button disables it, reads and validates the inputs on a worker thread
 * and posts the update; on success it saves the new values locally. The result reaches the UI
 * thread through RunOnUiThread, where the button is restored and a toast is shown, with the
 * failMessage field carrying the error text from the worker to that toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Square.Picasso;

using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using Newtonsoft.Json;
using Android.Text;

namespace TemplateApp
{
    [Activity(Label = "Edit Profile", Theme = "@style/AppTheme", ParentActivity = typeof(MyRewardsActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class EditProfileActivity : NeedsInternetActivity
    {
        protected override String PageTitle { get => "Edit Profile"; }
        /// <summary>
        /// Shared between the worker in SubmitUpdatedInformation and FailedUpdateUiThread. An empty
        /// value means no error, and it is reset at the start of each submit.
        /// </summary>
        String failMessage = "";
        #region SetContentView
        /// <summary>
        /// Applies the registration-field settings to the form. A whole row is hidden only when all
        /// of its inputs are hidden: birthday and month together, or city, state and zip together.
        /// </summary>
        private void ApplyHiddenAndRequiredFields()
        {
            (FindViewById<TextView>(Resource.Id.signupRequiredText))?.SetTextColor(LoadedData.TextColorOverBackground);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.EmailAddress], Resource.Id.txtEmailAddress);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.FirstName], Resource.Id.txtFirstName);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.LastName], Resource.Id.txtLastName);
            if (!InputValidator.InputField[InputValidator.ReqType.BirthDay].IsVisible && !InputValidator.InputField[InputValidator.ReqType.BirthMonth].IsVisible)
            {
                FindViewById(Resource.Id.llBirthRow).Visibility = ViewStates.Gone;
            }
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.BirthDay], Resource.Id.txtBirthday);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.BirthMonth], Resource.Id.txtBirthMonth);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.Address1], Resource.Id.txtAddress1);
            if (!InputValidator.InputField[InputValidator.ReqType.City].IsVisible && !InputValidator.InputField[InputValidator.ReqType.State].IsVisible && !InputValidator.InputField[InputValidator.ReqType.ZipCode].IsVisible)
            {
                FindViewById(Resource.Id.llAddressRow).Visibility = ViewStates.Gone;
            }
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.City], Resource.Id.txtCity);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.State], Resource.Id.txtState);
            ApplyHiddenAndRequiredField(InputValidator.InputField[InputValidator.ReqType.ZipCode], Resource.Id.txtZipCode);
            // Phone is left out of the star-and-hide pass. This line writes to the static
            // InputField table, so the "not required" setting stays in place for anything else
            // that reads that entry.
            InputValidator.InputField[InputValidator.ReqType.PhoneNumber].IsRequired = false;
        }
        /// <summary>
        /// Appends " *" to the hint of a required input and collapses a hidden input with Gone so
        /// it takes no space. Running this twice on the same view would add a second star.
        /// </summary>
        private void ApplyHiddenAndRequiredField(RegistrationField field, int fieldId)
        {
            if (field.IsRequired)
            {
                (FindViewById<EditText>(fieldId)).Hint += " *";
            }
            if (!field.IsVisible)
            {
                FindViewById(fieldId).Visibility = ViewStates.Gone;
            }
        }
        #endregion
        #region Update Profile
        private void SubmitUpdatedInformationButton(object sender, EventArgs e)
        {
            SubmitUpdatedInformation();
        }

        /// <summary>
        /// The button is disabled and relabelled before the worker starts, so repeated taps do
        /// nothing while an update is in progress.
        /// </summary>
        private async void SubmitUpdatedInformation()
        {
            (FindViewById<Button>(Resource.Id.btnUpdateProfile)).Clickable = false;
            (FindViewById<Button>(Resource.Id.btnUpdateProfile)).Text = "Updating...";
            (FindViewById<Button>(Resource.Id.btnUpdateProfile)).Invalidate();
            await Task.Run(() =>
            {
                String emailAddress = FindViewById<TextView>(Resource.Id.txtEmailAddress).Text;
                String firstName = FindViewById<TextView>(Resource.Id.txtFirstName).Text;
                String lastName = FindViewById<TextView>(Resource.Id.txtLastName).Text;
                String gender = StaticUtilities.GetUserAccountInformation().Gender;
                String address = FindViewById<TextView>(Resource.Id.txtAddress1).Text;
                String city = FindViewById<TextView>(Resource.Id.txtCity).Text;
                String state = FindViewById<TextView>(Resource.Id.txtState).Text;
                String zipCode = FindViewById<TextView>(Resource.Id.txtZipCode).Text;
                String phoneNumber = FindViewById<TextView>(Resource.Id.txtPhoneNumber).Text;
                var day = (FindViewById<TextView>(Resource.Id.txtBirthday)).Text;
                var month = (FindViewById<TextView>(Resource.Id.txtBirthMonth)).Text;
                // The customer id comes from the encrypted device store and is sent as CustID in
                // the update.
                var custId = StaticUtilities.Decrypt(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCustId").KeyValue);
                ProfileInput input = new ProfileInput()
                {
                    Email = emailAddress,
                    FirstName = firstName,
                    LastName = lastName,
                    Gender = gender,
                    Address = address,
                    City = city,
                    State = state,
                    Zip = zipCode,
                    PhoneNumber = phoneNumber,
                    BirthDay = day,
                    BirthMonth = month
                };
                failMessage = "";
                int programId = StaticUtilities.StaticProgramIdInt;
                // InputIsValid receives failMessage and programId by reference. If it returns
                // false, the check at the end of the worker shows an error only when failMessage
                // is non-empty.
                if (InputValidator.InputIsValid(input, ref failMessage, ref programId))
                {
                    string bday = "";
                    // The birthdate is sent as "MM/DD", so month "3" and day "7" become "03/07".
                    // If either part is blank, the placeholder "01/01/1001" is sent instead;
                    // LoadActivityContent recognizes year 1001 and leaves both fields empty.
                    if (!string.IsNullOrEmpty(day) && !string.IsNullOrEmpty(month))
                    {
                        bday = $"{month.PadLeft(2, '0')}/{day.PadLeft(2, '0')}";
                    }
                    else
                    {
                        bday = "01/01/1001";
                    }
                    CardMemberUser updatedUser = new CardMemberUser() { Email = emailAddress, FirstName = firstName, LastName = lastName, Gender = gender, Address1 = address, City = city, State = state, Zip = zipCode, PhoneNumber = phoneNumber, Birthdate = bday, CustID = custId };
                    String CardNumber = StaticUtilities.Decrypt(DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardNumber").KeyValue);
                    String updateResult = null;
                    try
                    {
                        // Blocks the worker thread, not the UI thread, until the server answers;
                        // any exception becomes the support message.
                        updateResult = SharedClient.UpdateCardMemberUserZenvolorBunker(updatedUser).GetAwaiter().GetResult();
                    }
                    catch
                    {
                        failMessage = "Failed to Update Profile, Contact Support";
                    }
                    // Success needs no exception and a reply equal to "SUCCESS" in any letter
                    // case. Succeeded then returns early; any other reply sets the support message
                    // and goes to FailedUpdate.
                    if (failMessage == "" && updateResult.ToUpper() == "SUCCESS")
                    {
                        Succeeded(updatedUser);
                        return;
                    }
                    failMessage = "Failed to Update Profile, Contact Support";
                }
                if (failMessage != "")
                {
                    FailedUpdate();
                }
            });
        }
        private void Succeeded(CardMemberUser updatedUser)
        {
            // Local account data is updated before the UI work is posted, so the stored profile
            // already holds the new values when the toast appears.
            StaticUtilities.UpdateUserAccountInformation(updatedUser);
            RunOnUiThread(SucceededUiThread);
        }

        private void SucceededUiThread()
        {
            FindViewById<Button>(Resource.Id.btnUpdateProfile).Clickable = true;
            FindViewById<Button>(Resource.Id.btnUpdateProfile).Text = "UPDATE";
            FindViewById<Button>(Resource.Id.btnUpdateProfile).Invalidate();
            Toast.MakeText(ApplicationContext, "Updated Profile", ToastLength.Long).Show();
        }
        private void FailedUpdate()
        {
            RunOnUiThread(FailedUpdateUiThread);
        }

        private void FailedUpdateUiThread()
        {
            FindViewById<Button>(Resource.Id.btnUpdateProfile).Clickable = true;
            FindViewById<Button>(Resource.Id.btnUpdateProfile).Text = "UPDATE";
            FindViewById<Button>(Resource.Id.btnUpdateProfile).Invalidate();
            Toast.MakeText(ApplicationContext, failMessage, ToastLength.Long).Show();
        }

        #endregion
        /// <summary>
        /// Both loads start together, and the method completes only after both finish.
        /// ConfigureAwait(false) means the code after the await need not resume on the UI thread.
        /// </summary>
        protected override async Task GetDataForActivity()
        {
            
            List<Task> dataTasks = new List<Task>
            {
                DataLoader.LoadRegistrationFields(),
                DataLoader.LoadCustomerInformation()
            };
            await Task.WhenAll(dataTasks).ConfigureAwait(false);
        }
        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.activity_edit_profile);
           
            this.Title = "Edit Profile";
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);
            ApplyHiddenAndRequiredFields();
            CardMemberUser user = StaticUtilities.GetUserAccountInformation();
            FindViewById<TextView>(Resource.Id.txtEmailAddress).Text = user.Email;
            FindViewById<TextView>(Resource.Id.txtFirstName).Text = user.FirstName;
            FindViewById<TextView>(Resource.Id.txtLastName).Text = user.LastName;
            FindViewById<TextView>(Resource.Id.txtAddress1).Text = user.Address1;
            FindViewById<TextView>(Resource.Id.txtCity).Text = user.City;
            FindViewById<TextView>(Resource.Id.txtState).Text = user.State;
            FindViewById<TextView>(Resource.Id.txtZipCode).Text = user.Zip;
            FindViewById<TextView>(Resource.Id.txtPhoneNumber).Text = user.PhoneNumber;
            // Prefills the birthday only for a slash-separated date that is not the 1001
            // placeholder. Part 0 is the month and part 1 is the day: "03/07" and "3/7/1990" both
            // fill month 03 and day 07, while "01/01/1001" fills nothing.
            if (user.Birthdate.Contains('/') && (user.Birthdate.Split('/').Length < 3 || user.Birthdate.Split('/')[2] != "1001"))
            {
                FindViewById<TextView>(Resource.Id.txtBirthday).Text = user.Birthdate.Split('/')[1].PadLeft(2, '0');
                FindViewById<TextView>(Resource.Id.txtBirthMonth).Text = user.Birthdate.Split('/')[0].PadLeft(2, '0');
            }
            (FindViewById<Button>(Resource.Id.btnUpdateProfile)).Click += SubmitUpdatedInformationButton;
        }
    }
}
