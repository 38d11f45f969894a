/*
 * Runs an identity quiz screen. It builds a request from the stored EAIV user record, fetches up
 * to three multiple-choice questions with five answer slots each, and lets the user pick one
 * answer per question. It then submits the chosen choice IDs and reacts to the returned status.
 * LoadActivityContent resets the views and every field and starts GetFirstQuizTask, which fills
 * the fields on a thread-pool thread; GetFirstQuizTaskCompleted then renders them on the UI
 * thread. A Submit tap runs ButtonClickedQuizSubmit, which maps checked radio buttons to stored
 * choice IDs and starts SubmitQuizAnswersTask, whose status string SubmitQuizAnswersTaskCompleted
 * reads. An in-progress status swaps in a follow-up question set and loops back through the same
 * submit path, with the string fields as the only channel between background tasks and UI methods.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Util;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Java.Lang;
using System.Drawing;
using Android.Graphics.Fonts;
using Newtonsoft.Json.Linq;
using TemplateApp.Models;
using TemplateApp.WebClients;
using TemplateApp.Utilities;
using Color = Android.Graphics.Color;
using Android.Opengl;
using Java.IO;
using SymeVel.ModelsQuiz;
using System.Runtime.CompilerServices;

namespace TemplateApp
{
     //IdentityQuiz
     [Activity(Label = "IdentityQuizActivity", Theme = "@style/AppTheme", ParentActivity = (typeof(MainActivity)), ScreenOrientation = ScreenOrientation.Portrait)]
     public class IdentityQuiz : NeedsInternetActivity
     {
          /// <summary>
          /// Request identifier from the first quiz response, sent with every answer submission.
          /// Only LoadActivityContent clears it, so follow-up rounds reuse the same value.
          /// </summary>
          string _requestId = "";
          /// <summary>
          /// Question set ID kept as text. SubmitQuizAnswersTask parses it with Convert.ToInt64, so
          /// an empty or non-numeric value throws inside that task and ends in the generic error
          /// branch.
          /// </summary>
          string _questionSetId = "";
          /// <summary>
          /// Text and ID for question slots 1 to 3. A slot whose ID is empty is treated as absent
          /// by both the render code and the submit code.
          /// </summary>
          string _question1Text = "";
          string _question2Text = "";
          string _question3Text = "";
          string _question1Id = "";
          string _question2Id = "";
          string _question3Id = "";
          /// <summary>
          /// Answer text and choice ID per question and slot 1 to 5, laid out to match radio
          /// buttons 1 to 5 of each question set. Slot k of question n holds the k-th choice
          /// returned for that question, so checking button k later sends the ID stored in the
          /// matching Id field.
          /// </summary>
          string _question1Answer1Text = "";
          string _question1Answer2Text = "";
          string _question1Answer3Text = "";
          string _question1Answer4Text = "";
          string _question1Answer5Text = "";
          string _question1Answer1Id = "";
          string _question1Answer2Id = "";
          string _question1Answer3Id = "";
          string _question1Answer4Id = "";
          string _question1Answer5Id = "";
          string _question2Answer1Text = "";
          string _question2Answer2Text = "";
          string _question2Answer3Text = "";
          string _question2Answer4Text = "";
          string _question2Answer5Text = "";
          string _question2Answer1Id = "";
          string _question2Answer2Id = "";
          string _question2Answer3Id = "";
          string _question2Answer4Id = "";
          string _question2Answer5Id = "";
          string _question3Answer1Text = "";
          string _question3Answer2Text = "";
          string _question3Answer3Text = "";
          string _question3Answer4Text = "";
          string _question3Answer5Text = "";
          string _question3Answer1Id = "";
          string _question3Answer2Id = "";
          string _question3Answer3Id = "";
          string _question3Answer4Id = "";
          string _question3Answer5Id = "";
          /// <summary>
          /// Choice IDs picked at the last submit. The second and third stay empty when their
          /// question prompt is not visible, and SubmitQuizAnswersTask leaves any question with an
          /// empty choice out of the request.
          /// </summary>
          string _firstChoiceAnswer = "";
          string _secondChoiceAnswer = "";
          string _thirdChoiceAnswer = "";
          /// <summary>
          /// Written only as "fail", by GetFirstQuizTask, when a Velocity product reports failure;
          /// otherwise it stays empty as reset. GetFirstQuizTaskCompleted checks it before anything
          /// else.
          /// </summary>
          string _velocityStatus = "";
          /// <summary>
          /// Holds the status returned by the answer submission or a value set locally.
          /// SubmitQuizAnswersTaskCompleted branches on it, and any unlisted value, including the
          /// empty string left when the task fails early, goes to its error path.
          /// </summary>
          string _quizSubmitResults = "";

          /// <summary>
          /// Cached Submit and Skip views. The null checks in LoadActivityContent make sure their
          /// Click handlers are attached once.
          /// </summary>
          Button _btnSubmit;
          TextView _txtSkip;

          protected override string PageTitle
          {
               get
               {
                    return "IDENTITY QUIZ";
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
          /// Puts the screen into its loading state and starts the first quiz fetch. Only the
          /// loading spinner is left visible. Question prompts, radio groups, the error text, the
          /// processing spinner, Submit and Skip stay hidden until GetFirstQuizTaskCompleted
          /// decides what to show.
          /// </summary>
          protected override void LoadActivityContent()
          {
               SetContentView(Resource.Layout.quiz_layout);
               StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);

               FindViewById(Resource.Id.logoText).Visibility = ViewStates.Invisible;
               FindViewById<LinearLayout>(Resource.Id.identityQuizLL).SetPadding(20, 30, 35, 20);
               //load spinner
               FindViewById<TextView>(Resource.Id.identityQuizSpinner).Visibility = ViewStates.Visible;
               //question 1
               FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Text = "";
               FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Visibility = ViewStates.Gone;
               FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Text = "";
               FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Visibility = ViewStates.Gone;
               FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Text = "";
               FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Visibility = ViewStates.Gone;
               FindViewById<RadioGroup>(Resource.Id.quizQuestionSet1RadioGroup).Visibility = ViewStates.Gone;
               FindViewById<RadioGroup>(Resource.Id.quizQuestionSet2RadioGroup).Visibility = ViewStates.Gone;
               FindViewById<RadioGroup>(Resource.Id.quizQuestionSet3RadioGroup).Visibility = ViewStates.Gone;
               FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "";
               FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Gone;

               //hide processing spinner
               FindViewById<TextView>(Resource.Id.processingQuizSpinner).Visibility = ViewStates.Gone;

               // The handler is attached only while the field is still null, so running this
               // method again does not add a second Click subscription that would fire two
               // submissions per tap.
               if (_btnSubmit == null)
               {
                    _btnSubmit = FindViewById<Button>(Resource.Id.submitQuizButton);
                    _btnSubmit.Click += ButtonClickedQuizSubmit;
               }
               // Re-enables Submit in case an earlier submission disabled it, but keeps it hidden
               // until questions are on screen.
               _btnSubmit.Enabled = true;
               _btnSubmit.Clickable = true;
               _btnSubmit.Visibility = ViewStates.Gone;
               _btnSubmit.Invalidate();

               if (_txtSkip == null)
               {
                    _txtSkip = FindViewById<TextView>(Resource.Id.skipQuizButton);
                    _txtSkip.Click += ButtonClickedQuizCancel;
               }
               _txtSkip.Visibility = ViewStates.Gone;
               _txtSkip.Invalidate();

               // Clears every question, answer and result field before the fetch. GetFirstQuizTask
               // writes only the slots it finds, so without this a set with fewer questions could
               // keep IDs from an earlier load and pass the completeness check.
               _requestId = "";
               _questionSetId = "";
               _question1Text = "";
               _question2Text = "";
               _question3Text = "";
               _question1Id = "";
               _question2Id = "";
               _question3Id = "";
               _question1Answer1Text = "";
               _question1Answer2Text = "";
               _question1Answer3Text = "";
               _question1Answer4Text = "";
               _question1Answer5Text = "";
               _question1Answer1Id = "";
               _question1Answer2Id = "";
               _question1Answer3Id = "";
               _question1Answer4Id = "";
               _question1Answer5Id = "";
               _question2Answer1Text = "";
               _question2Answer2Text = "";
               _question2Answer3Text = "";
               _question2Answer4Text = "";
               _question2Answer5Text = "";
               _question2Answer1Id = "";
               _question2Answer2Id = "";
               _question2Answer3Id = "";
               _question2Answer4Id = "";
               _question2Answer5Id = "";
               _question3Answer1Text = "";
               _question3Answer2Text = "";
               _question3Answer3Text = "";
               _question3Answer4Text = "";
               _question3Answer5Text = "";
               _question3Answer1Id = "";
               _question3Answer2Id = "";
               _question3Answer3Id = "";
               _question3Answer4Id = "";
               _question3Answer5Id = "";
               _firstChoiceAnswer = "";
               _secondChoiceAnswer = "";
               _thirdChoiceAnswer = "";
               _quizSubmitResults = "";
               _velocityStatus = "";
               // Clears selections so the answered check in ButtonClickedQuizSubmit cannot pass on
               // choices left over from a previous set.
               UncheckAllRadioButtons();
               
               // The fetch runs off the UI thread. The continuation never reads t, so it runs
               // whether the task finished or faulted, and it posts GetFirstQuizTaskCompleted to
               // the UI thread, which must own every view change. An exception inside the task is
               // not rethrown here; it shows only through which fields were set before it
               // happened.
               Task taskGetFirstQuiz = GetFirstQuizTask();
               taskGetFirstQuiz.ContinueWith(t =>
               {
                    // The task is already complete when its continuation runs, which is the state
                    // Task.Dispose requires.
                    taskGetFirstQuiz.Dispose();
                    RunOnUiThread(() => { GetFirstQuizTaskCompleted(); }); // runs on UI thread after stuff
               });

          }

          /// <summary>
          /// Renders the outcome of GetFirstQuizTask on the UI thread, in order of precedence. A
          /// Velocity failure shows the too-many-attempts message; a complete set shows the
          /// questions; anything else shows the generic error. Skip is made visible in every case
          /// so the user can always leave.
          /// </summary>
          private void GetFirstQuizTaskCompleted()
          {

               try
               {
                    // Checked first, so a Velocity failure wins even when a question set also
                    // arrived.
                    if (_velocityStatus == "fail")
                    {
                         FindViewById<TextView>(Resource.Id.identityQuizSpinner).Visibility = ViewStates.Gone;
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "Too many quiz attempts,\nplease try again later.";
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Visible;
                         _txtSkip.Visibility = ViewStates.Visible;
                         _txtSkip.Invalidate();
                         return;
                    }
                    // A usable set needs the request ID, the set ID and at least two question IDs;
                    // question 3 is optional. For example, if question 1 had only three choices,
                    // ElementAt faults the task after _question1Id is written but before
                    // _question2Id, so this test fails and the error path runs.
                    if (!string.IsNullOrEmpty(_requestId) && !string.IsNullOrEmpty(_questionSetId) && !string.IsNullOrEmpty(_question1Id) && !string.IsNullOrEmpty(_question2Id))
                    {
                         //set up question
                        FindViewById<TextView>(Resource.Id.identityQuizSpinner).Visibility = ViewStates.Gone;
                        FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Text = _question1Text;
                        FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Visibility = ViewStates.Visible;
                        FindViewById<RadioGroup>(Resource.Id.quizQuestionSet1RadioGroup).Visibility = ViewStates.Visible;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton1).Text = _question1Answer1Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton2).Text = _question1Answer2Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton3).Text = _question1Answer3Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton4).Text = _question1Answer4Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton5).Text = _question1Answer5Text;
                        FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Text = _question2Text;
                        FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Visibility = ViewStates.Visible;
                        FindViewById<RadioGroup>(Resource.Id.quizQuestionSet2RadioGroup).Visibility = ViewStates.Visible;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton1).Text = _question2Answer1Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton2).Text = _question2Answer2Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton3).Text = _question2Answer3Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton4).Text = _question2Answer4Text;
                        FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton5).Text = _question2Answer5Text;
                        // The third block is filled and shown only when a third ID arrived.
                        // Otherwise its prompt stays Gone, and ButtonClickedQuizSubmit reads that
                        // as no third question.
                        if (!string.IsNullOrEmpty(_question3Id))
                         {
                              FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Text = _question3Text;
                              FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Visibility = ViewStates.Visible;
                              FindViewById<RadioGroup>(Resource.Id.quizQuestionSet3RadioGroup).Visibility = ViewStates.Visible;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton1).Text = _question3Answer1Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton2).Text = _question3Answer2Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton3).Text = _question3Answer3Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton4).Text = _question3Answer4Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton5).Text = _question3Answer5Text;
                         }
                         // Submit and Skip appear only after all question content is in place.
                         _btnSubmit.Enabled = true;
                         _btnSubmit.Clickable = true;
                         _btnSubmit.Visibility = ViewStates.Visible;
                         _btnSubmit.Invalidate();
                         _txtSkip.Visibility = ViewStates.Visible;
                         _txtSkip.Invalidate();
                    }
                    else
                    {
                         //display error message
                         FindViewById<TextView>(Resource.Id.identityQuizSpinner).Visibility = ViewStates.Gone;
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "Unexpected error occurred.\nPlease try again later.";
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Visible;
                         _txtSkip.Visibility = ViewStates.Visible;
                         _txtSkip.Invalidate();
                    }
               }
               catch
               {
                    //display error message
                    FindViewById<TextView>(Resource.Id.identityQuizSpinner).Visibility = ViewStates.Gone;
                    // Any exception thrown while rendering ends with the same generic message and
                    // visible Skip as an incomplete set.
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "Unexpected error occurred.\nPlease try again later.";
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Visible;
                    _txtSkip.Visibility = ViewStates.Visible;
                    _txtSkip.Invalidate();
               }
          }


          /// <summary>
          /// Builds the quiz request from the stored EAIV user and parses the response into the
          /// quiz fields. The work runs inside Task.Run and the awaited client call uses
          /// ConfigureAwait(false), so every field write happens off the UI thread. The UI reads
          /// those fields only after the continuation set up in LoadActivityContent.
          /// </summary>
          private async Task GetFirstQuizTask()
          {
               await Task.Run(async () =>
            {
                 // The user record supplies the name, date of birth, address, email and phone
                 // copied into the request.
                 TalrizoEAIVCust eaivUser = StaticUtilities.GetUserEAIVInformation();
                 LexisNexisInstantIdQandARequest quizRequest = new LexisNexisInstantIdQandARequest();
                 quizRequest.account_first_name = eaivUser.first_name;
                 quizRequest.account_last_name = eaivUser.last_name;
                 // Hyphens are removed from the date of birth, so "1980-05-17" becomes "19800517".
                 // The success path in SubmitQuizAnswersTask slices an eight-character value of
                 // this shape back into hyphenated form.
                 quizRequest.account_date_of_birth = eaivUser.dob.Replace("-", "");
                 quizRequest.account_address_street1 = eaivUser.address;
                 quizRequest.account_address_street2 = "";
                 quizRequest.account_address_city = eaivUser.city;
                 quizRequest.account_address_state = eaivUser.state;
                 quizRequest.account_address_zip = eaivUser.zip;
                 // Country is fixed to US and the second street line is always sent empty.
                 quizRequest.account_address_country = "US";
                 quizRequest.account_email = eaivUser.email;
                 quizRequest.account_telephone = eaivUser.phone;

                 // Locals collect the parsed values while the product list is walked. Fields are
                 // written only afterwards, and only when a question set ID was found.
                 string requestId = "";
                 string questionSetId = "";
                 string questionId1 = "";
                 string question1 = "";
                 string questionId2 = "";
                 string question2 = "";
                 string questionId3 = "";
                 string question3 = "";

                 // Choice text keyed by choice ID, one dictionary per question. Dictionary.Add
                 // throws on a duplicate choice ID, which faults the task.
                 Dictionary<string, string> questionSet1Choices = new Dictionary<string, string>();
                 Dictionary<string, string> questionSet2Choices = new Dictionary<string, string>();
                 Dictionary<string, string> questionSet3Choices = new Dictionary<string, string>();
                 // Starts as "pass"; only a failing Velocity product flips it. Only the "fail"
                 // value is ever copied to _velocityStatus.
                 string velocityStatus = "pass";

                 // When the secure web API base address contains the development host name, the
                 // sandbox call and response model are used; any other address goes to the
                 // production call. Both branches parse the same product list and differ only in
                 // the response type and the member holding the nested results.
                 if (TemplateApp.WebClients.SharedClient._secureWebApiUrl.Contains("devwebapi.galsatec.com"))
                 {
                      //not actually using lexisnexis
                      AuthQuizRootSandbox resultFirstQuiz = await TemplateApp.WebClients.SharedLexisNexisClient.InstantIdQuizVersionOneSandbox(quizRequest).ConfigureAwait(false);
                      if (resultFirstQuiz != null)
                      {
                           requestId = resultFirstQuiz.request_id;
                           // Products are walked in order: a Velocity product can mark the attempt
                           // failed, and an IIDQA product carries the question set. If several
                           // IIDQA products appear, a later one overwrites the IDs and texts and
                           // adds its choices to the same dictionaries.
                           foreach (SymeVel.ModelsQuiz.Product product in resultFirstQuiz.integration_hub_results._5dv3b3g5Authquiz.Authentication.tps_vendor_raw_response.Products)
                           {
                                if (product.ProductType == "Velocity")
                                {
                                     if (product.ProductStatus == "fail")
                                     {
                                          velocityStatus = "fail";
                                     }
                                }
                                else if (product.ProductType == "IIDQA")
                                {
                                     // The set ID is turned into text here, and
                                     // SubmitQuizAnswersTask converts it back to a 64-bit integer.
                                     questionSetId = product.QuestionSet.QuestionSetId.ToString();
                                     List<SymeVel.ModelsQuiz.Question> questions = product.QuestionSet.Questions;
                                     // Only indexes 0, 1 and 2 are read, so a fourth or later
                                     // question is ignored.
                                     for (int i = 0; i < questions.Count; i++)
                                     {
                                          if (i == 0)
                                          {
                                               questionId1 = questions[i].QuestionId;
                                               question1 = questions[i].Text.Statement;
                                               foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                               {
                                                    questionSet1Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                               }
                                          }
                                          if (i == 1)
                                          {
                                               questionId2 = questions[i].QuestionId;
                                               question2 = questions[i].Text.Statement;
                                               foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                               {
                                                    questionSet2Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                               }
                                          }
                                          if (i == 2)
                                          {
                                               questionId3 = questions[i].QuestionId;
                                               question3 = questions[i].Text.Statement;
                                               foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                               {
                                                    questionSet3Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                               }
                                          }
                                     }
                                }
                           }
                         // Fields change only when an IIDQA question set was found. Without one,
                         // GetFirstQuizTaskCompleted sees empty IDs and shows the generic error,
                         // unless Velocity failed.
                         if (!string.IsNullOrEmpty(questionSetId))
                           {
                                _requestId = requestId;
                                _questionSetId = questionSetId;
                                _question1Id = questionId1;
                                _question1Text = question1;
                                // The five answer slots take the dictionary's first five entries
                                // by position. Fewer than five choices makes ElementAt throw
                                // partway through these assignments, and a sixth or later choice
                                // is never shown.
                                _question1Answer1Text = questionSet1Choices.ElementAt(0).Value;
                                _question1Answer1Id = questionSet1Choices.ElementAt(0).Key;
                                _question1Answer2Text = questionSet1Choices.ElementAt(1).Value;
                                _question1Answer2Id = questionSet1Choices.ElementAt(1).Key;
                                _question1Answer3Text = questionSet1Choices.ElementAt(2).Value;
                                _question1Answer3Id = questionSet1Choices.ElementAt(2).Key;
                                _question1Answer4Text = questionSet1Choices.ElementAt(3).Value;
                                _question1Answer4Id = questionSet1Choices.ElementAt(3).Key;
                                _question1Answer5Text = questionSet1Choices.ElementAt(4).Value;
                                _question1Answer5Id = questionSet1Choices.ElementAt(4).Key;

                                // When a question ID is missing, its slots keep the empty values
                                // set by LoadActivityContent.
                                if (!string.IsNullOrEmpty(questionId2))
                                {
                                     _question2Id = questionId2;
                                     _question2Text = question2;
                                     _question2Answer1Text = questionSet2Choices.ElementAt(0).Value;
                                     _question2Answer1Id = questionSet2Choices.ElementAt(0).Key;
                                     _question2Answer2Text = questionSet2Choices.ElementAt(1).Value;
                                     _question2Answer2Id = questionSet2Choices.ElementAt(1).Key;
                                     _question2Answer3Text = questionSet2Choices.ElementAt(2).Value;
                                     _question2Answer3Id = questionSet2Choices.ElementAt(2).Key;
                                     _question2Answer4Text = questionSet2Choices.ElementAt(3).Value;
                                     _question2Answer4Id = questionSet2Choices.ElementAt(3).Key;
                                     _question2Answer5Text = questionSet2Choices.ElementAt(4).Value;
                                     _question2Answer5Id = questionSet2Choices.ElementAt(4).Key;
                                }
                                if (!string.IsNullOrEmpty(questionId3))
                                {
                                     _question3Id = questionId3;
                                     _question3Text = question3;
                                     _question3Answer1Text = questionSet3Choices.ElementAt(0).Value;
                                     _question3Answer1Id = questionSet3Choices.ElementAt(0).Key;
                                     _question3Answer2Text = questionSet3Choices.ElementAt(1).Value;
                                     _question3Answer2Id = questionSet3Choices.ElementAt(1).Key;
                                     _question3Answer3Text = questionSet3Choices.ElementAt(2).Value;
                                     _question3Answer3Id = questionSet3Choices.ElementAt(2).Key;
                                     _question3Answer4Text = questionSet3Choices.ElementAt(3).Value;
                                     _question3Answer4Id = questionSet3Choices.ElementAt(3).Key;
                                     _question3Answer5Text = questionSet3Choices.ElementAt(4).Value;
                                     _question3Answer5Id = questionSet3Choices.ElementAt(4).Key;
                                }
                           }
                         // A Velocity failure is recorded whether or not a question set was also
                         // parsed.
                         if (velocityStatus == "fail")
                         {
                              _velocityStatus = "fail";
                         }
                    }
                 }

                 else
                 {
                    // Mirrors the sandbox branch line for line against the production response
                    // shape, so any change to parsing or field mapping has to be made in both
                    // branches.
                    AuthQuizRootProduction resultFirstQuiz = await TemplateApp.WebClients.SharedLexisNexisClient.InstantIdQuizVersionOneProduction(quizRequest).ConfigureAwait(false);
                    if (resultFirstQuiz != null)
                    {
                        requestId = resultFirstQuiz.request_id;
                        // The Velocity and IIDQA handling below matches the sandbox loop,
                        // including reading only the first three questions.
                        foreach (SymeVel.ModelsQuiz.Product product in resultFirstQuiz.integration_hub_results._6x1vt4mkauthquiz.Authentication.tps_vendor_raw_response.Products)
                        {
                            if (product.ProductType == "Velocity")
                            {
                                if (product.ProductStatus == "fail")
                                {
                                    velocityStatus = "fail";
                                } 
                            }
                            else if (product.ProductType == "IIDQA")
                            {
                                 questionSetId = product.QuestionSet.QuestionSetId.ToString();
                                 List<SymeVel.ModelsQuiz.Question> questions = product.QuestionSet.Questions;
                                 for (int i = 0; i < questions.Count; i++)
                                 {
                                      if (i == 0)
                                      {
                                           questionId1 = questions[i].QuestionId;
                                           question1 = questions[i].Text.Statement;
                                           foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                           {
                                                questionSet1Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                           }
                                      }
                                      if (i == 1)
                                      {
                                           questionId2 = questions[i].QuestionId;
                                           question2 = questions[i].Text.Statement;
                                           foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                           {
                                                questionSet2Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                           }
                                      }
                                      if (i == 2)
                                      {
                                           questionId3 = questions[i].QuestionId;
                                           question3 = questions[i].Text.Statement;
                                           foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                           {
                                                questionSet3Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                           }
                                      }
                                 }
                            }
                        }

                         // Same gate on the question set ID and the same five-slot mapping as the
                         // sandbox branch, with the same ElementAt behaviour when fewer than five
                         // choices arrive.
                         if (!string.IsNullOrEmpty(questionSetId))
                         {
                              _requestId = requestId;
                              _questionSetId = questionSetId;
                              _question1Id = questionId1;
                              _question1Text = question1;
                              _question1Answer1Text = questionSet1Choices.ElementAt(0).Value;
                              _question1Answer1Id = questionSet1Choices.ElementAt(0).Key;
                              _question1Answer2Text = questionSet1Choices.ElementAt(1).Value;
                              _question1Answer2Id = questionSet1Choices.ElementAt(1).Key;
                              _question1Answer3Text = questionSet1Choices.ElementAt(2).Value;
                              _question1Answer3Id = questionSet1Choices.ElementAt(2).Key;
                              _question1Answer4Text = questionSet1Choices.ElementAt(3).Value;
                              _question1Answer4Id = questionSet1Choices.ElementAt(3).Key;
                              _question1Answer5Text = questionSet1Choices.ElementAt(4).Value;
                              _question1Answer5Id = questionSet1Choices.ElementAt(4).Key;

                              if (!string.IsNullOrEmpty(questionId2))
                              {
                                   _question2Id = questionId2;
                                   _question2Text = question2;
                                   _question2Answer1Text = questionSet2Choices.ElementAt(0).Value;
                                   _question2Answer1Id = questionSet2Choices.ElementAt(0).Key;
                                   _question2Answer2Text = questionSet2Choices.ElementAt(1).Value;
                                   _question2Answer2Id = questionSet2Choices.ElementAt(1).Key;
                                   _question2Answer3Text = questionSet2Choices.ElementAt(2).Value;
                                   _question2Answer3Id = questionSet2Choices.ElementAt(2).Key;
                                   _question2Answer4Text = questionSet2Choices.ElementAt(3).Value;
                                   _question2Answer4Id = questionSet2Choices.ElementAt(3).Key;
                                   _question2Answer5Text = questionSet2Choices.ElementAt(4).Value;
                                   _question2Answer5Id = questionSet2Choices.ElementAt(4).Key;
                              }
                              if (!string.IsNullOrEmpty(questionId3))
                              {
                                   _question3Id = questionId3;
                                   _question3Text = question3;
                                   _question3Answer1Text = questionSet3Choices.ElementAt(0).Value;
                                   _question3Answer1Id = questionSet3Choices.ElementAt(0).Key;
                                   _question3Answer2Text = questionSet3Choices.ElementAt(1).Value;
                                   _question3Answer2Id = questionSet3Choices.ElementAt(1).Key;
                                   _question3Answer3Text = questionSet3Choices.ElementAt(2).Value;
                                   _question3Answer3Id = questionSet3Choices.ElementAt(2).Key;
                                   _question3Answer4Text = questionSet3Choices.ElementAt(3).Value;
                                   _question3Answer4Id = questionSet3Choices.ElementAt(3).Key;
                                   _question3Answer5Text = questionSet3Choices.ElementAt(4).Value;
                                   _question3Answer5Id = questionSet3Choices.ElementAt(4).Key;
                              }
                         }
                         // As in the sandbox branch, a Velocity failure is copied whether or not
                         // questions were parsed.
                         if (velocityStatus == "fail")
                         {
                              _velocityStatus = "fail";
                         }
                    }
                 }
            });
          }


          /// <summary>
          /// Checks that each shown question has a checked answer, maps each checked radio button
          /// to its stored choice ID, then locks Submit, shows the processing spinner and starts
          /// SubmitQuizAnswersTask. The status is cleared first so a value from an earlier round
          /// cannot be read if the new task fails before setting it.
          /// </summary>
          private void ButtonClickedQuizSubmit(object sender, EventArgs e)
          {
               _quizSubmitResults = "";
               bool isQuestion1Answered = false;
               bool isQuestion2Answered = false;

               bool isQuestion3Answered = false;

               if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton1).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton2).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton3).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton4).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton5).Checked)
               {
                    isQuestion1Answered = true;
               }
               if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton1).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton2).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton3).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton4).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton5).Checked)
               {
                    isQuestion2Answered = true;
               }

               if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton1).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton2).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton3).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton4).Checked || FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton5).Checked)
               {
                    isQuestion3Answered = true;
               }
               // A question whose prompt is Gone counts as answered. This lets a two-question set
               // pass with nothing checked in group 3.
               if (FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Visibility == ViewStates.Gone)
               {
                    isQuestion2Answered = true;
               }
               if (FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Visibility == ViewStates.Gone)
               {
                    isQuestion3Answered = true;
               }

               // The non-short-circuit | still evaluates all three flags. Any unanswered visible
               // question blocks the submit and leaves Submit enabled for another try.
               if (!isQuestion1Answered | !isQuestion2Answered | !isQuestion3Answered)
               {
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "Please select one answer\nfor each question set";
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Visible;
                    return;
               }
               else
               {
                    // Selected IDs are rebuilt from scratch on every tap. Each if/else chain takes
                    // the lowest-numbered checked button of its group.
                    _firstChoiceAnswer = "";
                    _secondChoiceAnswer = "";
                    _thirdChoiceAnswer = "";
                    if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton1).Checked)
                    {
                         _firstChoiceAnswer = _question1Answer1Id;
                    }
                    else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton2).Checked)
                    {
                         _firstChoiceAnswer = _question1Answer2Id;
                    }
                    else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton3).Checked)
                    {
                         _firstChoiceAnswer = _question1Answer3Id;
                    }
                    else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton4).Checked)
                    {
                         _firstChoiceAnswer = _question1Answer4Id;
                    }
                    else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton5).Checked)
                    {
                         _firstChoiceAnswer = _question1Answer5Id;
                    }
                    // Answers for questions 2 and 3 are read only when their prompt is visible. A
                    // hidden question keeps an empty choice and is left out of the request.
                    if (FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Visibility == ViewStates.Visible)
                    {
                         if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton1).Checked)
                         {
                              _secondChoiceAnswer = _question2Answer1Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton2).Checked)
                         {
                              _secondChoiceAnswer = _question2Answer2Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton3).Checked)
                         {
                              _secondChoiceAnswer = _question2Answer3Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton4).Checked)
                         {
                              _secondChoiceAnswer = _question2Answer4Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton5).Checked)
                         {
                              _secondChoiceAnswer = _question2Answer5Id;
                         }
                    }
                    if (FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Visibility == ViewStates.Visible)
                    {
                         if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton1).Checked)
                         {
                              _thirdChoiceAnswer = _question3Answer1Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton2).Checked)
                         {
                              _thirdChoiceAnswer = _question3Answer2Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton3).Checked)
                         {
                              _thirdChoiceAnswer = _question3Answer3Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton4).Checked)
                         {
                              _thirdChoiceAnswer = _question3Answer4Id;
                         }
                         else if (FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton5).Checked)
                         {
                              _thirdChoiceAnswer = _question3Answer5Id;
                         }
                    }
                    // Submit is disabled before the task starts, so a second tap cannot launch a
                    // parallel submission. The outcome branches later decide whether to enable it
                    // again.
                    _btnSubmit.Enabled = false;
                    _btnSubmit.Clickable = false;
                    _btnSubmit.Invalidate();
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "";
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Gone;
                    FindViewById<TextView>(Resource.Id.processingQuizSpinner).Visibility = ViewStates.Visible;
                    // As with the first fetch, the continuation ignores the task's state. A task
                    // that faults before setting the status leaves _quizSubmitResults empty, and
                    // SubmitQuizAnswersTaskCompleted turns that into its generic error.
                    Task taskSubmitAnswers = SubmitQuizAnswersTask();
                    taskSubmitAnswers.ContinueWith(t =>
                    {
                         taskSubmitAnswers.Dispose();
                         RunOnUiThread(() => { SubmitQuizAnswersTaskCompleted(); }); // runs on UI thread after stuff
                    });
               }
          }

          /// <summary>
          /// Sends the chosen answers and acts on the returned status, off the UI thread. Question
          /// 1 is always included; questions 2 and 3 only when a choice ID was captured. On success
          /// it updates the stored user record, the local EAIV status and a reporting event; on
          /// in-progress it loads the follow-up question set into the same fields.
          /// </summary>
          private async Task SubmitQuizAnswersTask()
          {
               await Task.Run(async () =>
               {
                     LexisNexisInstantIdQandARequestAnswers quizAnswers = new LexisNexisInstantIdQandARequestAnswers();
                     IidqaAnswers quizAnswersIidqaAnswers = new IidqaAnswers();
                     // Convert.ToInt64 throws on an empty or non-numeric ID, which faults the task
                     // before any network call is made.
                     quizAnswersIidqaAnswers.QuestionSetId = Convert.ToInt64(_questionSetId);
                     List<TemplateApp.Models.Question> questionsList = new List<TemplateApp.Models.Question>();
                     TemplateApp.Models.Question question1 = new TemplateApp.Models.Question();
                     question1.QuestionId = Convert.ToInt64(_question1Id);
                     List<TemplateApp.Models.Choice> choiceList1 = new List<TemplateApp.Models.Choice>();
                     TemplateApp.Models.Choice choice1 = new TemplateApp.Models.Choice();
                     // Each question carries a one-element choice list holding the picked choice
                     // ID.
                     choice1.Answer = _firstChoiceAnswer;
                     choiceList1.Add(choice1);
                     question1.Choices = choiceList1;
                     questionsList.Add(question1);

                     if (!string.IsNullOrEmpty(_secondChoiceAnswer))
                     {
                          TemplateApp.Models.Question question2 = new TemplateApp.Models.Question();
                          question2.QuestionId = Convert.ToInt64(_question2Id);
                          List<TemplateApp.Models.Choice> choiceList2 = new List<TemplateApp.Models.Choice>();
                          TemplateApp.Models.Choice choice2 = new TemplateApp.Models.Choice();
                          choice2.Answer = _secondChoiceAnswer;
                          choiceList2.Add(choice2);
                          question2.Choices = choiceList2;
                          questionsList.Add(question2);
                     }
                     if (!string.IsNullOrEmpty(_thirdChoiceAnswer))
                     {
                          TemplateApp.Models.Question question3 = new TemplateApp.Models.Question();
                          question3.QuestionId = Convert.ToInt64(_question3Id);
                          List<TemplateApp.Models.Choice> choiceList3 = new List<TemplateApp.Models.Choice>();
                          TemplateApp.Models.Choice choice3 = new TemplateApp.Models.Choice();
                          choice3.Answer = _thirdChoiceAnswer;
                          choiceList3.Add(choice3);
                          question3.Choices = choiceList3;
                          questionsList.Add(question3);
                     }

                     quizAnswersIidqaAnswers.Questions = questionsList;
                     quizAnswers.IidqaAnswers = quizAnswersIidqaAnswers;
                     //get migration flag
                     bool migrationFlag = true;
                     // The migration flag is false for the development host and true for every
                     // other address.
                     if (TemplateApp.WebClients.SharedClient._secureWebApiUrl.Contains("devwebapi.galsatec.com"))
                     {
                          //not actually using lexisnexis
                          migrationFlag = false;
                     }
                     
                     // The request ID from the first fetch goes with every submission. A null
                     // response makes the next line throw, leaving the status empty as cleared by
                     // ButtonClickedQuizSubmit.
                     AuthQuizRootAnswersResponse resultQuizAnswers = await TemplateApp.WebClients.SharedLexisNexisClient.InstantIdQuizAnswers(quizAnswers, _requestId, migrationFlag).ConfigureAwait(false);
                     _quizSubmitResults = resultQuizAnswers.auth_status;
                     
                     if (_quizSubmitResults == "authentication_success")
                     {
                         // A fresh copy of the user record is loaded and given status 3, the
                         // mobile channel, the audit user names and the current account ID before
                         // it is written back.
                         TalrizoEAIVCust eaivUser = StaticUtilities.GetUserEAIVInformation();
                         eaivUser.eaiv_status = 3;
                         eaivUser.channel = "MOBILE";
                         eaivUser.insert_user = "SymeVel";
                         eaivUser.last_modified_user = "SymeVel";
                         eaivUser.account_id = StaticUtilities.StaticAccountIdInt;
                         //converting dob string back into right format
                         eaivUser.dob = eaivUser.dob.Substring(0, 4) + "-" + eaivUser.dob.Substring(4, 2) + "-" + eaivUser.dob.Substring(6, 2);
                         // A negative result from the record update is treated as failure.
                         int updateResult = await TemplateApp.WebClients.SharedClient.UpdateTalrizoEAIVCustByModel(eaivUser).ConfigureAwait(false);

                         // On failure the status is replaced with a locally defined value and the
                         // error view is posted to the UI thread; the task then returns. The
                         // completion method finds this value and leaves that message in place,
                         // and the local EAIV status and reporting event are skipped.
                         if (updateResult < 0)
                         {
                              _quizSubmitResults = "authentication_success_update_failure";
                              FailedSubmission();
                              return;
                         }

                         //update EAIV value
                         TemplateApp.SqliteRepositories.DeviceSpecRepository.UpSertDeviceSpec("UserEAIVStatus", "3");
                         
                         // Builds a reporting event for the completed verification, with the
                         // stored device ID as the session ID.
                         DigitalDataReportingInfo digitalDataReportingInfo = new DigitalDataReportingInfo();

                         string deviceId = "";
                         TemplateApp.SqliteRepositories.DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out deviceId);
                         digitalDataReportingInfo.SessionId = deviceId;
                         digitalDataReportingInfo.Event = "EAIV VERIFIED";
                         // By default rdcId is "1" and odaId is the account ID. When
                         // TalrizoSoleOdaId is loaded, rdcId takes that value and odaId becomes
                         // "0". Example: account 42 with no sole ID gives rdcId 1 and odaId 42;
                         // with a sole ID of 7 it gives rdcId 7 and odaId 0.
                         digitalDataReportingInfo.rdcId = "1";
                         digitalDataReportingInfo.odaId = TemplateApp.Utilities.StaticUtilities.StaticAccountIdString;
                         if (!string.IsNullOrEmpty(TemplateApp.Utilities.LoadedData.TalrizoSoleOdaId))
                         {
                              digitalDataReportingInfo.rdcId = TemplateApp.Utilities.LoadedData.TalrizoSoleOdaId;
                              digitalDataReportingInfo.odaId = "0";
                         }
                         digitalDataReportingInfo.crmAccountId = TemplateApp.Utilities.StaticUtilities.StaticAccountIdString;
                         digitalDataReportingInfo.PatronPointsLoyaltyId = "";
                         digitalDataReportingInfo.UserLoyaltyId = "";
                         // Loyalty fields are filled only for a signed-in user. The stored card
                         // number is decrypted before use, and each field stays empty when its
                         // lookup returns false.
                         if (TemplateApp.Utilities.StaticUtilities.UserSignedIn)
                         {
                              string userLoyaltyId = "";
                              if (TemplateApp.SqliteRepositories.DeviceSpecRepository.TryGetDeviceSpecValue("UserCardNumber", out userLoyaltyId))
                              {
                                   digitalDataReportingInfo.PatronPointsLoyaltyId = TemplateApp.Utilities.StaticUtilities.Decrypt(userLoyaltyId);
                              }
                              //It should be phone number not email address
                              string customerPhone;
                              if (TemplateApp.SqliteRepositories.DeviceSpecRepository.TryGetDeviceSpecValue("UserPhoneNumber", out customerPhone))
                              {
                                   digitalDataReportingInfo.UserLoyaltyId = customerPhone;
                              }
                         }
                         digitalDataReportingInfo.BrandName = "";
                         digitalDataReportingInfo.ProgramId = TemplateApp.Utilities.StaticUtilities.StaticProgramIdString;
                         digitalDataReportingInfo.Referrer = "";
                         digitalDataReportingInfo.Channel = "MOBILE APP ANDROID";
                         // The creation time is device local time.
                         digitalDataReportingInfo.CreationDateTime = DateTime.Now;
                         // The reporting call is made without await, so its outcome has no effect
                         // on the quiz status already set.
                         TemplateApp.WebClients.SharedClient.UpdateDigitalDataReportingInformation(digitalDataReportingInfo);

                    }
                     else if (_quizSubmitResults == "authentication_in_progress")
                     {
                         // A follow-up round: the response carries a new question set that
                         // replaces every question, answer and choice field, while _requestId is
                         // kept. Only the first two questions of that set are read.
                         string question1Id = "";
                         string question1Text = "";
                         string question2Id = "";
                         string question2Text = "";
                         Dictionary<string, string> question1Choices = new Dictionary<string , string>();
                         Dictionary<string, string> question2Choices = new Dictionary<string, string>();

                         // The new set ID is stored before the fields are cleared. If
                         // IidqaQuestionSet is null this line throws after the status is already
                         // set, so the completion method redisplays the old question fields.
                         _questionSetId = resultQuizAnswers.IidqaQuestionSet.QuestionSetId.ToString();
                         _question1Text = "";
                         _question2Text = "";
                         _question3Text = "";
                         _question1Id = "";
                         _question2Id = "";
                         _question3Id = "";
                         _question1Answer1Text = "";
                         _question1Answer2Text = "";
                         _question1Answer3Text = "";
                         _question1Answer4Text = "";
                         _question1Answer5Text = "";
                         _question1Answer1Id = "";
                         _question1Answer2Id = "";
                         _question1Answer3Id = "";
                         _question1Answer4Id = "";
                         _question1Answer5Id = "";
                         _question2Answer1Text = "";
                         _question2Answer2Text = "";
                         _question2Answer3Text = "";
                         _question2Answer4Text = "";
                         _question2Answer5Text = "";
                         _question2Answer1Id = "";
                         _question2Answer2Id = "";
                         _question2Answer3Id = "";
                         _question2Answer4Id = "";
                         _question2Answer5Id = "";
                         _question3Answer1Text = "";
                         _question3Answer2Text = "";
                         _question3Answer3Text = "";
                         _question3Answer4Text = "";
                         _question3Answer5Text = "";
                         _question3Answer1Id = "";
                         _question3Answer2Id = "";
                         _question3Answer3Id = "";
                         _question3Answer4Id = "";
                         _question3Answer5Id = "";
                         _firstChoiceAnswer = "";
                         _secondChoiceAnswer = "";
                         _thirdChoiceAnswer = "";

                         // Only indexes 0 and 1 are read, so a third follow-up question is never
                         // stored.
                         List<SymeVel.ModelsQuiz.Question> questions = resultQuizAnswers.IidqaQuestionSet.Questions;
                         for (int i = 0; i < questions.Count; i++)
                         {
                             if (i == 0)
                             {
                                 question1Id = questions[i].QuestionId;
                                 question1Text = questions[i].Text.Statement;
                                 foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                 {
                                     question1Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                 }
                             }
                             if (i == 1)
                             {
                                 question2Id = questions[i].QuestionId;
                                 question2Text = questions[i].Text.Statement;
                                 foreach (SymeVel.ModelsQuiz.Choice choice in questions[i].Choices)
                                 {
                                     question2Choices.Add(choice.ChoiceId, choice.Text.Statement);
                                 }
                             }
                         }
                         // After the reset, question 3 fields stay empty, so the redisplay shows
                         // at most two questions.
                         if (!string.IsNullOrEmpty(_questionSetId))
                         {
                             _question1Id = question1Id;
                             _question1Text = question1Text;
                             // As in the first fetch, fewer than five choices makes ElementAt
                             // throw, which faults the task partway through these writes.
                             _question1Answer1Text = question1Choices.ElementAt(0).Value;
                             _question1Answer1Id = question1Choices.ElementAt(0).Key;
                             _question1Answer2Text = question1Choices.ElementAt(1).Value;
                             _question1Answer2Id = question1Choices.ElementAt(1).Key;
                             _question1Answer3Text = question1Choices.ElementAt(2).Value;
                             _question1Answer3Id = question1Choices.ElementAt(2).Key;
                             _question1Answer4Text = question1Choices.ElementAt(3).Value;
                             _question1Answer4Id = question1Choices.ElementAt(3).Key;
                             _question1Answer5Text = question1Choices.ElementAt(4).Value;
                             _question1Answer5Id = question1Choices.ElementAt(4).Key;

                             if (!string.IsNullOrEmpty(question2Id))
                             {
                                 _question2Id = question2Id;
                                 _question2Text = question2Text;
                                 _question2Answer1Text = question2Choices.ElementAt(0).Value;
                                 _question2Answer1Id = question2Choices.ElementAt(0).Key;
                                 _question2Answer2Text = question2Choices.ElementAt(1).Value;
                                 _question2Answer2Id = question2Choices.ElementAt(1).Key;
                                 _question2Answer3Text = question2Choices.ElementAt(2).Value;
                                 _question2Answer3Id = question2Choices.ElementAt(2).Key;
                                 _question2Answer4Text = question2Choices.ElementAt(3).Value;
                                 _question2Answer4Id = question2Choices.ElementAt(3).Key;
                                 _question2Answer5Text = question2Choices.ElementAt(4).Value;
                                 _question2Answer5Id = question2Choices.ElementAt(4).Key;
                             }
                         }
                     }

                });
          }

          /// <summary>
          /// Can be called from the background task; it only posts the error view update to the UI
          /// thread.
          /// </summary>
          private void FailedSubmission()
          {
               RunOnUiThread(FailedSubmissionUIThread);
          }

          /// <summary>
          /// Leaves Submit disabled, shows the generic error and hides the processing spinner. Skip
          /// keeps whatever visibility it already had.
          /// </summary>
          private void FailedSubmissionUIThread()
          {
               _btnSubmit.Enabled = false;
               _btnSubmit.Clickable = false;
               _btnSubmit.Invalidate();
               FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "Unexpected error occurred.\nPlease try again later.";
               FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Visible;
               FindViewById<TextView>(Resource.Id.processingQuizSpinner).Visibility = ViewStates.Gone;
          }

          /// <summary>
          /// Runs on the UI thread after SubmitQuizAnswersTask and branches on _quizSubmitResults.
          /// Success opens the verified screen; failure hides Submit and shows a final message;
          /// in-progress shows the new questions with Submit enabled again. The update-failure
          /// value changes nothing, and any other value is thrown into the catch so the generic
          /// error appears with Submit enabled for a retry.
          /// </summary>
          private void SubmitQuizAnswersTaskCompleted()
          {
               try
               {
                    if (_quizSubmitResults == "authentication_success")
                    {
                         // NoHistory keeps the verified screen out of the history stack once the
                         // user leaves it. The Intent is disposed after StartActivity has been
                         // called.
                         using (Intent intent = new Intent(this, typeof(AgeIdentityVerified)))
                         {
                              intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.PreviousIsTop);
                              this.StartActivity(intent);
                         }
                    }
                    else if (_quizSubmitResults == "authentication_failure")
                    {
                         // Submit is hidden for the rest of this screen session. Skip is still
                         // visible from the earlier render, so the user can leave.
                         _btnSubmit.Visibility = ViewStates.Gone;
                         _btnSubmit.Clickable = false;
                         _btnSubmit.Invalidate();
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "Unable to verify identity\nwith information provided.";
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Visible;
                         FindViewById<TextView>(Resource.Id.processingQuizSpinner).Visibility = ViewStates.Gone;
                    }
                    else if (_quizSubmitResults == "authentication_in_progress")
                    {
                         //redisplay questions
                         UncheckAllRadioButtons();
                         // Every question view is hidden before only the new content is shown, so
                         // a third question from the previous round disappears.
                         FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Text = "";
                         FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Visibility = ViewStates.Visible;
                         FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Text = "";
                         FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Visibility = ViewStates.Gone;
                         FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Text = "";
                         FindViewById<TextView>(Resource.Id.identityQuestionThreeTextTextView).Visibility = ViewStates.Gone;

                         FindViewById<RadioGroup>(Resource.Id.quizQuestionSet1RadioGroup).Visibility = ViewStates.Gone;
                         FindViewById<RadioGroup>(Resource.Id.quizQuestionSet2RadioGroup).Visibility = ViewStates.Gone;
                         FindViewById<RadioGroup>(Resource.Id.quizQuestionSet3RadioGroup).Visibility = ViewStates.Gone;
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "";
                         FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Gone;
                         FindViewById<TextView>(Resource.Id.processingQuizSpinner).Visibility = ViewStates.Gone;
                         FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Text = _question1Text;
                         FindViewById<TextView>(Resource.Id.identityQuestionOneTextTextView).Visibility = ViewStates.Visible;
                         FindViewById<RadioGroup>(Resource.Id.quizQuestionSet1RadioGroup).Visibility = ViewStates.Visible;
                         FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton1).Text = _question1Answer1Text;
                         FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton2).Text = _question1Answer2Text;
                         FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton3).Text = _question1Answer3Text;
                         FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton4).Text = _question1Answer4Text;
                         FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton5).Text = _question1Answer5Text;
                         // Question 2 comes back only when the follow-up set had a second
                         // question. Question 3 is never shown in a follow-up round.
                         if (!string.IsNullOrEmpty(_question2Id))
                         {
                              FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Text = _question2Text;
                              FindViewById<TextView>(Resource.Id.identityQuestionTwoTextTextView).Visibility = ViewStates.Visible;
                              FindViewById<RadioGroup>(Resource.Id.quizQuestionSet2RadioGroup).Visibility = ViewStates.Visible;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton1).Text = _question2Answer1Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton2).Text = _question2Answer2Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton3).Text = _question2Answer3Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton4).Text = _question2Answer4Text;
                              FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton5).Text = _question2Answer5Text;
                         }
                         // Submit and Skip are restored so the follow-up answers go through
                         // ButtonClickedQuizSubmit again.
                         _btnSubmit.Enabled = true;
                         _btnSubmit.Clickable = true;
                         _btnSubmit.Visibility = ViewStates.Visible;
                         _btnSubmit.Invalidate();
                         _txtSkip.Visibility = ViewStates.Visible;
                         _txtSkip.Invalidate();
                    }
                    else if (_quizSubmitResults == "authentication_success_update_failure")
                    {
                         //error is already displayed
                    }
                    else
                    {
                         // Any status not listed above, including an empty one, is routed into the
                         // catch.
                         throw new System.Exception("Unexpected results");
                    }

               }
               catch
               {
                    //display error message
                    _btnSubmit.Enabled = true;
                    // Unlike FailedSubmissionUIThread, this path re-enables Submit so the user can
                    // try again.
                    _btnSubmit.Clickable = true;
                    _btnSubmit.Visibility = ViewStates.Visible;
                    _btnSubmit.Invalidate();
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Text = "Unexpected error occurred.\nPlease try again later.";
                    FindViewById<TextView>(Resource.Id.errorQuizTextView).Visibility = ViewStates.Visible;
                    FindViewById<TextView>(Resource.Id.processingQuizSpinner).Visibility = ViewStates.Gone;
               }
          }

          /// <summary>
          /// Skip is handled exactly like Back, so both paths clear the sub-menu flag.
          /// </summary>
          private void ButtonClickedQuizCancel(object sender, EventArgs e)
          {
               OnBackPressed();
          }

          public override void OnBackPressed() 
          {
               // The flag is cleared before the default back handling finishes this activity.
               TemplateApp.Utilities.StaticUtilities.InSubMenu = false;
               base.OnBackPressed();  
          }

          /// <summary>
          /// Unchecks all fifteen radio buttons, three groups of five, so no earlier selection
          /// survives into a new question set.
          /// </summary>
          private void UncheckAllRadioButtons()
          {
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton1).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton2).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton3).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton4).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet1RadioButton5).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton1).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton2).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton3).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton4).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet2RadioButton5).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton1).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton2).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton3).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton4).Checked = false;
               FindViewById<RadioButton>(Resource.Id.quizQuestionSet3RadioButton5).Checked = false;

          }
     }
}
