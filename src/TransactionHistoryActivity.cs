/*
 * Lists the user's transactions for a date range chosen with two date pickers. GetDataForActivity
 * fetches the default range, about the last six months, into transactions, and LoadActivityContent
 * builds the pickers and binds whatever transactions holds to the RecyclerView. Closing either
 * picker tightens the other picker's bounds and reloads on a worker thread, then returns to the UI
 * thread to rebuild the list. The transactionLoads counter ties these paths together: each reload
 * takes a new value, and any result or error belonging to an older value is dropped.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Threading.Tasks;
using TemplateApp.Adapters;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;

namespace TemplateApp
{
    [Activity(Label = "TransactionHistroryActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MyRewardsActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class TransactionHistoryActivity : NeedsInternetActivity
    {
        DateTimePickerManager StartDateManager;
        DateTimePickerManager EndDateManager;
        RecyclerView transactionHistoryList;
        System.Collections.Generic.List<Transaction> transactions;
        /// <summary>
        /// Counts reloads started from the date pickers; a copy captured at the start of a load is
        /// compared with it to tell whether that load is still the newest.
        /// </summary>
        int transactionLoads;

        private DateTime DefaultEndDate
        {
            // Evaluated on every read, so it is the current moment at each use.
            get => DateTime.Now;
        }

        private DateTime DefaultStartDate
        {
            get
            {
                // Goes back six months to the first day of that month. Month 8 gives month 2 of
                // the same year; month 3 gives month 9 of the year before; month 6, which is not
                // above 6, gives month 12 of the year before.
                var tempTime = DateTime.Now;
                if (tempTime.Month > 6)
                {
                    tempTime = new DateTime(tempTime.Year, tempTime.Month - 6, 1);
                }
                else
                {
                    tempTime = new DateTime(tempTime.Year - 1, tempTime.Month + 6, 1);
                }
                return tempTime;
            }
        }

        protected override string PageTitle => "Transaction History";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            // Important!!
            base.OnStart();
        }

        protected override void OnDestroy()
        {
            // Null-conditional because the list is only looked up in LoadActivityContent.
            transactionHistoryList?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Before the pickers exist, the default range is used. After that, the pickers' current
        /// dates are used. The result is kept only if no later reload has started meanwhile, so an
        /// older range cannot overwrite a newer one. ConfigureAwait(false) means the caller must
        /// return to the UI thread before touching views.
        /// </summary>
        private async Task LoadTransactionData()
        {
            int load = transactionLoads;
            System.Collections.Generic.List<Transaction> loaded;
            if (StartDateManager == null)
            {
                loaded = await SharedClient.GetTransactionHistory(DefaultStartDate, DefaultEndDate).ConfigureAwait(false);
            }
            else
            {
                loaded = await SharedClient.GetTransactionHistory(StartDateManager.dateTime, EndDateManager.dateTime).ConfigureAwait(false);
            }
            if (load == transactionLoads) transactions = loaded;
        }

        private void ShowLoadingView()
        {
            // Hides the old list and shows the spinner until ShowUpdatedTransactions swaps them
            // back.
            transactionHistoryList.Invalidate();
            transactionHistoryList.Visibility = ViewStates.Gone;
            FindViewById(Resource.Id.TransactionHistory_Loading).Visibility = ViewStates.Visible;
        }

        private void ShowUpdatedTransactions()
        {
            // Builds a new layout manager and adapter on each call instead of updating the
            // existing adapter. Any exception while binding is swallowed, leaving the views as
            // they were.
            try
            {
                var layoutManager = new LinearLayoutManager(this);
                transactionHistoryList.SetLayoutManager(layoutManager);
                TransactionHistoryAdapter adapter = new TransactionHistoryAdapter(this, transactions);
                transactionHistoryList.SetAdapter(adapter);
                transactionHistoryList.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.TransactionHistory_Loading).Visibility = ViewStates.Gone;
            }
            catch { }
        }

        /// <summary>
        /// Loads the default range, because the pickers do not exist yet; with
        /// ConfigureAwait(false), code after this may resume off the UI thread.
        /// </summary>
        protected override async Task GetDataForActivity()
        {
            await LoadTransactionData().ConfigureAwait(false);
        }

        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.transaction_history);
            Title = "Transaction History";

            // Set up the menu drawer
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);

            // Load User Configured Info
            var cardNumber = DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardNumber").KeyValue;
            var accountId = StaticUtilities.StaticAccountIdString;

            // Query dates
            StartDateManager = new DateTimePickerManager(this, DefaultStartDate, FindViewById<TextView>(Resource.Id.TransactionHistory_StartDate), new DateTime(1970, 1, 1), DefaultEndDate, UpdateDateConstraints_EventHandler);
            // The end picker takes the start picker's initial date as its minimum and the current
            // time as its maximum. Both pickers report dismissal to the same handler.
            EndDateManager = new DateTimePickerManager(this, DefaultEndDate, FindViewById<TextView>(Resource.Id.TransactionHistory_EndDate), StartDateManager.dateTime, DateTime.Now, UpdateDateConstraints_EventHandler);

            // Set Date Picker Fields
            FindViewById<TextView>(Resource.Id.TransactionHistory_StartDateLabel).SetTextColor(LoadedData.TextColorOverBackground);
            FindViewById<TextView>(Resource.Id.TransactionHistory_EndDateLabel).SetTextColor(LoadedData.TextColorOverBackground);
            // Tapping the row around a date opens that date's picker dialog.
            FindViewById(Resource.Id.TransactionHistory_StartDateLayout).Click += StartDateManager.ShowDialogButton;
            FindViewById(Resource.Id.TransactionHistory_EndDateLayout).Click += EndDateManager.ShowDialogButton;

            transactionHistoryList = FindViewById<RecyclerView>(Resource.Id.TransactionHistory_List);

            // Binds whatever transactions holds at this point.
            ShowUpdatedTransactions();
        }

        /// <summary>
        /// Runs when either picker's dialog is dismissed. It tightens the bounds, shows the
        /// spinner, reloads off the UI thread, then returns to the UI thread to rebuild the list,
        /// unless a later reload has started. A failed reload shows the no-internet dialog instead,
        /// which reloads again once it closes.
        /// </summary>
        public void UpdateDateConstraints_EventHandler(object sender, EventArgs e)
        {
            UpdateDateConstraints();
            ShowLoadingView();
            // The pre-increment gives this reload its own id. LoadTransactionData starts after it
            // and captures the same value, so both the load and the UI callbacks below can tell
            // when a newer reload has begun.
            int load = ++transactionLoads;
            Task.Run(async () =>
            {
                try
                {
                    await LoadTransactionData().ConfigureAwait(false);
                }
                catch
                {
                    RunOnUiThread(() =>
                    {
                        // The handler passes itself as the retry action, so a retry runs the whole
                        // sequence again under a new id.
                        if (load == transactionLoads) ShowNoInternetDialog(UpdateDateConstraints_EventHandler);
                    });
                    return;
                }
                RunOnUiThread(() =>
                {
                    if (load == transactionLoads) ShowUpdatedTransactions();
                });
            });
        }

        /// <summary>
        /// The start date may be no later than the end date. The end date must be at least 24 hours
        /// after the start date, but not past the end picker's maximum, which then is its minimum.
        /// </summary>
        public void UpdateDateConstraints()
        {
            StartDateManager.maxDate = EndDateManager.dateTime;
            // Example: start at noon one day and the end's maximum late the next day, so start
            // plus 24 hours is earlier than the maximum and becomes the minimum. With start at
            // noon today and the maximum this evening, start plus 24 hours passes the maximum, so
            // the minimum equals the maximum.
            EndDateManager.minDate = StartDateManager.dateTime + new TimeSpan(24, 0, 0) < EndDateManager.maxDate ? StartDateManager.dateTime + new TimeSpan(24, 0, 0) : EndDateManager.maxDate;
        }


        /// <summary>
        /// Holds one date and its allowed range and shows a dialog with a DatePicker built from
        /// them. On dismissal it writes the picked date back and raises the owner's handler. The
        /// activity reads dateTime, minDate and maxDate directly when it reloads and tightens
        /// bounds.
        /// </summary>
        private class DateTimePickerManager : IDisposable
        {
            /// <summary>
            /// Attached to the dialog's dismissal; the activity passes its reload handler here.
            /// </summary>
            public EventHandler onDismiss { get; set; }

            private Dialog diag;
            private View layout;

            private TextView dateTimeTextView;
            private Activity context;
            public DateTime dateTime { get; set; }
            public DateTime maxDate { get; set; }
            public DateTime minDate { get; set; }

            public DateTimePickerManager(Activity pContext, DateTime dateTime, TextView pDateTextView, DateTime minDate, DateTime maxDate, EventHandler onDismiss)
            {
                this.context = pContext;
                this.onDismiss = onDismiss;
                this.dateTime = dateTime;
                this.minDate = minDate;
                this.maxDate = maxDate;
                this.dateTimeTextView = pDateTextView;
                dateTimeTextView.SetTextColor(LoadedData.TextColorOverBackground);
                diag = new Dialog(context);
                // Shows the initial date in the text view right away, before any dialog has
                // opened.
                UpdateDateTime(dateTime);
            }

            public void Dispose()
            {
                diag?.Dispose();
                layout?.Dispose();
                dateTimeTextView?.Dispose();
            }

            public void ShowDialogButton(object sender, EventArgs e)
            {
                ShowDialog();
            }

            public void ShowDialog()
            {
                // Set up and show dialog
                layout = context.LayoutInflater.Inflate(Resource.Layout.simple_date_picker, null);
                // A new layout is inflated on every opening, and the bounds are converted to Unix
                // epoch milliseconds, the unit that DatePicker's MaxDate and MinDate take.
                Android.Widget.DatePicker picker = layout.FindViewById<Android.Widget.DatePicker>(Resource.Id.DatePickerDialog_DatePicker);

                picker.DateTime = dateTime;
                picker.MaxDate = Convert.ToInt64(maxDate.GetUnixEpochMilliseconds());
                picker.MinDate = Convert.ToInt64(minDate.GetUnixEpochMilliseconds());

                layout.FindViewById<Button>(Resource.Id.DatePickerDialog_Button_Done).Click += this.DismissDialog;
                // Both dismiss handlers are attached on every opening and removed again in
                // UpdateDateTimeEvent, so repeated openings do not stack them. The reload reads
                // dateTime, which UpdateDateTimeEvent sets from the picker.
                this.diag.DismissEvent += this.UpdateDateTimeEvent;
                if (onDismiss != null)
                {
                    this.diag.DismissEvent += onDismiss;
                }
                this.diag.SetContentView(layout);
                this.diag.Show();
            }

            public void DismissDialog(object sender, EventArgs e)
            {
                if (diag != null)
                {
                    diag.Dismiss();
                }
            }

            public void UpdateDateTimeEvent(object sender, EventArgs e)
            {
                // The picker is found through the dialog, whose content is the layout set in
                // ShowDialog.
                var picker = diag.FindViewById<Android.Widget.DatePicker>(Resource.Id.DatePickerDialog_DatePicker);

                DateTime updatedDate = picker.DateTime;

                UpdateDateTime(updatedDate);

                diag.DismissEvent -= onDismiss;
                diag.DismissEvent -= this.UpdateDateTimeEvent;
            }

            /// <summary>
            /// Stores the date and shows it as the full month name, a two-digit day and a
            /// four-digit year.
            /// </summary>
            public void UpdateDateTime(DateTime updatedDate)
            {
                dateTime = updatedDate;

                // Update the textView with the updated date
                dateTimeTextView.Text = updatedDate.ToString("MMMM dd, yyyy");
                dateTimeTextView.Invalidate();
            }
        }

    }
}
