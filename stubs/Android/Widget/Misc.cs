// Stand-in for the Android platform: Android.Widget DatePicker, ProgressBar, Space and Toast.
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Picks a date between MinDate and MaxDate (epoch milliseconds); the date is kept within them.
    /// </summary>
    public class DatePicker : FrameLayout
    {
        private DateTime date = DateTime.Today;
        private long minDate = long.MinValue;
        private long maxDate = long.MaxValue;

        public DatePicker(Context context)
            : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<DateChangedEventArgs> DateChanged;

        public DateTime DateTime
        {
            get { return date; }
            set { UpdateDate(value.Year, value.Month - 1, value.Day); }
        }

        public int Year
        {
            get { return date.Year; }
        }

        /// <summary>The month, from 0 (January).</summary>
        public int Month
        {
            get { return date.Month - 1; }
        }

        public int DayOfMonth
        {
            get { return date.Day; }
        }

        public long MinDate
        {
            get { return minDate; }
            set
            {
                minDate = value;
                Clamp();
            }
        }

        public long MaxDate
        {
            get { return maxDate; }
            set
            {
                maxDate = value;
                Clamp();
            }
        }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            date = new DateTime(year, month + 1, dayOfMonth);
            Clamp();
            DateChanged?.Invoke(this, new DateChangedEventArgs(date.Year, date.Month - 1, date.Day));
        }

        private static DateTime FromEpoch(long millis)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime.Date;
        }

        private void Clamp()
        {
            if (minDate != long.MinValue && date < FromEpoch(minDate))
            {
                date = FromEpoch(minDate);
            }
            if (maxDate != long.MaxValue && date > FromEpoch(maxDate))
            {
                date = FromEpoch(maxDate);
            }
        }

        /// <summary>Argument of DateChanged.</summary>
        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }

            public int MonthOfYear { get; }

            public int DayOfMonth { get; }
        }
    }

    /// <summary>
    /// A progress indicator.
    /// </summary>
    public class ProgressBar : View
    {
        public ProgressBar(Context context)
            : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Indeterminate = AttributeValues.Bool(attrs, "indeterminate", true);
            Max = AttributeValues.Int(attrs, "max", 100);
            Progress = AttributeValues.Int(attrs, "progress", 0);
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }

        public bool Indeterminate { get; set; } = true;

        public int Max { get; set; } = 100;

        /// <summary>
        /// Progress is not kept within zero and Max in this stub, while Android constrains it to
        /// the range.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// A fixed 48 dp square here; Android sizes a ProgressBar from its drawable.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int size = (int)(48 * Resources.DisplayMetrics.Density);
            SetMeasuredDimension(ResolveSize(size, widthMeasureSpec), ResolveSize(size, heightMeasureSpec));
        }
    }

    /// <summary>
    /// Empty space.
    /// </summary>
    public class Space : View
    {
        public Space(Context context)
            : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    /// <summary>
    /// How long a toast shows.
    /// </summary>
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>
    /// A short message over the screen; the device records every toast shown.
    /// </summary>
    public class Toast : Java.Lang.Object
    {
        public Toast(Context context)
        {
        }

        public string Text { get; private set; }

        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context) { Text = text, Duration = duration };
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return MakeText(context, context.GetString(resId), duration);
        }

        public void SetText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Ignored in this stub; Android places the toast by this gravity and offset.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        /// <summary>
        /// Records the text instead of putting a toast on screen as Android does.
        /// </summary>
        public void Show()
        {
            DeviceHost.RecordToast(Text);
        }

        /// <summary>
        /// Empty here, where Android hides the toast.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
