/*
 * Collects a feedback message with optional name, phone and email and sends it to the configured
 * feedback address through the shared web client. LoadActivityContent applies the
 * simple-background theme if it is set and shows the instructions, using a non-empty
 * FeedbackInstructions config attribute in place of the default text. It also clears the inputs
 * and wires both the submit button and the keyboard Done action to SubmitFeedback. SubmitFeedback
 * validates the inputs and, when online, builds a plain-text body with device and account details
 * and passes an email model to InsertEmail; on success it shows a toast and leaves the screen.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using TemplateApp.Utilities;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;

namespace TemplateApp
{
    [Activity(Label = "FeedbackActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FeedbackActivity : NeedsInternetActivity
    {
        protected override String PageTitle { get => "Send Feedback"; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        #region GetData
        /// <summary>
        /// Loads the config attributes so LoadActivityContent can read the FeedbackInstructions
        /// override.
        /// </summary>
        protected override async Task GetDataForActivity()
        {
            await DataLoader.LoadConfigAttributes().ConfigureAwait(false);
        }
        #endregion
        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.activity_feedback);
            if (LoadedData.SimpleBackground)
            {
                FindViewById(Resource.Id.feedbackActivitySimpleBackgroundLayout).Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.titleBar).SetBackgroundColor(LoadedData.SimpleBackgroundHeaderColor);
                FindViewById(Resource.Id.headerImageBar).SetBackgroundColor(LoadedData.SimpleBackgroundPrimaryColor);
            }
            //Start Theme settings
            (FindViewById<TextView>(Resource.Id.txtFeedbackInstructions)).Text = LoadedData.FeedbackInstructions;
            (FindViewById<TextView>(Resource.Id.txtFeedbackInstructions)).SetTextColor(LoadedData.TextColorOverBackground);
            //End Theme settings

            //Start Standard settings
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);
            //End Standard setting
            if (LoadedData.configAttributes.ContainsKey("FeedbackInstructions") && !string.IsNullOrEmpty(LoadedData.configAttributes["FeedbackInstructions"]))
            {
                (FindViewById<TextView>(Resource.Id.txtFeedbackInstructions)).Text = LoadedData.configAttributes["FeedbackInstructions"];
            }
            //tweaks
            TextView txtResults = FindViewById<TextView>(Resource.Id.txtResults);
            // The results line starts empty and hidden; SubmitFeedback makes it visible on every
            // attempt.
            txtResults.Text = "";
            txtResults.Visibility = ViewStates.Gone;
            (FindViewById<Button>(Resource.Id.btnSubmit)).Click += BtnSubmit_Click;
            ((EditText)FindViewById(Resource.Id.txtName)).Text = "";
            ((EditText)FindViewById(Resource.Id.txtPhone)).Text = "";
            ((EditText)FindViewById(Resource.Id.txtEmail)).Text = "";
            EditText txtMessage = (EditText)FindViewById(Resource.Id.txtMessage);
            txtMessage.Text = "";
            txtMessage.EditorAction += HandleEditorAction;
        }
        private void BtnSubmit_Click(object sender, EventArgs e)
        {
            SubmitFeedback();
        }

        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Handled stays false so the editor's default handling still runs; only the Done
            // action submits.
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                SubmitFeedback();
            }
        }

        private void SubmitFeedbackButtonPressed(object sender, EventArgs e)
        {
            SubmitFeedback();
        }

        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }
        /// <summary>
        /// The toolbar Home button finishes the screen directly and clears the sub-menu flag; other
        /// items go to the base handler.
        /// </summary>
        public override Boolean OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    this.Finish();
                    StaticUtilities.InSubMenu = false;
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        #region Feedback Submission
        private async void SubmitFeedback()
        {
            EditText txtName = (EditText)FindViewById(Resource.Id.txtName);
            EditText txtPhone = (EditText)FindViewById(Resource.Id.txtPhone);
            EditText txtEmail = (EditText)FindViewById(Resource.Id.txtEmail);
            EditText txtMessage = (EditText)FindViewById(Resource.Id.txtMessage);
            bool validation = true;
            // Errors collect in this one view, separated by newlines, so every failed check is
            // listed at once.
            TextView txtResults = FindViewById<TextView>(Resource.Id.txtResults);
            txtResults.SetTextColor(LoadedData.TextColorOverBackground);
            txtResults.Visibility = ViewStates.Visible;
            txtResults.Text = "";
            string strName = txtName.Text.Trim();
            string strPhone = txtPhone.Text.Trim();
            string strEmail = txtEmail.Text.Trim();
            string strMessage = txtMessage.Text.Trim();
            // Phone is optional, but when given it needs at least 10 characters of trimmed text,
            // punctuation included. "555-1234" has 8 and fails; "(555) 123-4567" has 14 and
            // passes.
            if (strPhone != "" && strPhone.Length < 10)
            {
                txtResults.Text = "Invalid phone number";
                validation = false;
            }
            if (strEmail != "")
            {
                if (!Regex.IsMatch(strEmail, @"([a-zA-Z0-9\—\–\-\\_\\.]+)@([a-zA-Z0-9\—\–\-\\_\\.]+)\.([a-zA-Z0-9]+)$"))
                {
                    if (txtResults.Text != "")
                    {
                        txtResults.Text += "\n";
                    }
                    txtResults.Text += "Invalid email";
                    validation = false;
                }
            }
            // The message is the only required input.
            if (strMessage.Length == 0)
            {
                if (txtResults.Text != "")
                {
                    txtResults.Text += "\n";
                }
                txtResults.Text += "Message is required";
                validation = false;
            }
            if (validation)
            {

                // Nothing is sent offline; the no-internet dialog is shown instead and the form
                // keeps its contents.
                if (StaticUtilities.CheckConnection(this.ApplicationContext))
                {
                    DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out string device_id);
                    //Execute external call to API
                    string strBody = "Device ID: " + device_id + "\n" +
                                        "App Version: " + StaticUtilities.AppVersion + "\n" +
                                        "Account ID: " + StaticUtilities.StaticAccountIdString + "\n" +
                                        "Name: " + strName + "\n" +
                                        "Phone: " + strPhone + "\n" +
                                        "Email: " + strEmail + "\n" +
                                        "Comments: " + strMessage;
                    // EmailType 3 marks this as feedback, as the inline note says. The body
                    // repeats the user fields as text after the device id, app version and account
                    // id.
                    Email emailModel = new Email()
                    {
                        DeviceId = device_id,
                        UserName = strName,
                        UserPhone = strPhone,
                        UserEmail = strEmail,
                        EmailType = 3, //3 = feedback
                        CompanyId = StaticUtilities.StaticAccountIdInt,
                        RecipientAddress = LoadedData.FeedbackEmail,
                        SubjectLine = "Feedback from User via Mobile App",
                        BodyText = strBody
                    };
                    // A false result keeps the user on the screen with a retry message in the
                    // results line.
                    if (!await WebClients.SharedClient.InsertEmail(emailModel))
                    {
                        txtResults.Text = "Unexpected error occurred.\nPlease try again later.";
                        return;
                    }
                    // After the toast, the screen leaves through OnBackPressed, which also clears
                    // the sub-menu flag, and Finish is then called as well.
                    Toast.MakeText(this.ApplicationContext, "Thanks for your feedback!", ToastLength.Long).Show();
                    //Go to another Activity as screen is refreshed
                    OnBackPressed();
                    Finish();
                }
                else
                {
                    //Internet not available, show popup
                    ShowNoInternetDialog(null);
                }
            }
        }
        #endregion
    }
}
