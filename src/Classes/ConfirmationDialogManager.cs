using Android.App;
using Android.Content;
using System;

namespace TemplateApp.Classes
{
    /// <summary>
    /// Asks the user to confirm an action: the warning text with a confirm and a cancel button.
    /// Confirm runs only when the user presses the confirm button; cancel just closes the dialog.
    /// </summary>
    public abstract class ConfirmationDialogManager : IDisposable
    {
        protected Context context;

        Dialog diag;

        public string WarningText { get; set; }
        public string ConfirmationText { get; set; }
        public string CancelText { get; set; }

        protected ConfirmationDialogManager(Context context)
        {
            this.context = context;
        }

        public abstract void Confirm();

        public void ShowDialog()
        {
            using (AlertDialog.Builder builder = new AlertDialog.Builder(context))
            {
                builder.SetMessage(WarningText);
                builder.SetPositiveButton(ConfirmationText, (sender, e) => Confirm());
                builder.SetNegativeButton(CancelText, (sender, e) => { });

                // Each call replaces the previous dialog, which is disposed first.
                diag?.Dispose();
                diag = builder.Create();
                diag.Show();
            }
        }

        public void Dispose()
        {
            diag?.Dispose();
        }
    }
}
