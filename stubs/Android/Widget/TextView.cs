// Stand-in for the Android platform: Android.Widget.TextView, EditText and Button.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// A view showing text (and a hint when empty).
    /// </summary>
    public class TextView : View
    {
        private string text = "";
        private float textSizePx;

        public TextView(Context context)
            : base(context)
        {
            textSizePx = DefaultTextSizeSp * Resources.DisplayMetrics.ScaledDensity;
        }

        public TextView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            textSizePx = DefaultTextSizeSp * Resources.DisplayMetrics.ScaledDensity;
            ApplyAttributes(attrs);
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            textSizePx = DefaultTextSizeSp * Resources.DisplayMetrics.ScaledDensity;
        }

        internal virtual float DefaultTextSizeSp
        {
            get { return 14f; }
        }

        private void ApplyAttributes(IAttributeSet attrs)
        {
            if (attrs == null)
            {
                return;
            }
            string value = AttributeValues.Text(attrs, "text");
            if (value != null)
            {
                text = value;
            }
            Hint = AttributeValues.Text(attrs, "hint");
            float? size = AttributeValues.ParseDimensionPx(AttributeValues.Get(attrs, "textSize"));
            if (size.HasValue && size.Value > 0)
            {
                textSizePx = size.Value;
            }
            int? color = AttributeValues.Color(attrs, "textColor");
            if (color.HasValue)
            {
                CurrentTextColor = color.Value;
            }
            string inputType = AttributeValues.Get(attrs, "inputType");
            if (inputType != null)
            {
                InputType = ParseInputType(inputType);
            }
            switch (AttributeValues.Get(attrs, "imeOptions"))
            {
                case "actionDone":
                    ImeOptions = ImeAction.Done;
                    break;
                case "actionGo":
                    ImeOptions = ImeAction.Go;
                    break;
                case "actionNext":
                    ImeOptions = ImeAction.Next;
                    break;
                case "actionSearch":
                    ImeOptions = ImeAction.Search;
                    break;
                case "actionSend":
                    ImeOptions = ImeAction.Send;
                    break;
            }
            MaxLines = AttributeValues.Int(attrs, "maxLines", AttributeValues.Int(attrs, "lines", int.MaxValue));
            if (AttributeValues.Bool(attrs, "singleLine", false))
            {
                MaxLines = 1;
            }
        }

        private static InputTypes ParseInputType(string value)
        {
            InputTypes type = 0;
            foreach (string part in value.Split('|'))
            {
                switch (part.Trim())
                {
                    case "number":
                        type |= InputTypes.ClassNumber;
                        break;
                    case "phone":
                        type |= InputTypes.ClassPhone;
                        break;
                    case "textPassword":
                        type |= InputTypes.ClassText | InputTypes.TextVariationPassword;
                        break;
                    case "numberPassword":
                        type |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword;
                        break;
                    case "textEmailAddress":
                        type |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                        break;
                    case "date":
                        type |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate;
                        break;
                    default:
                        type |= InputTypes.ClassText;
                        break;
                }
            }
            return type;
        }

        /// <summary>The text; never null ("" when empty).</summary>
        public virtual string Text
        {
            get { return text; }
            set { SetText(value); }
        }

        public void SetText(string value)
        {
            string old = text;
            string next = value ?? "";
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, next.Length));
            text = next;
            RequestLayout();
            Invalidate();
            TextChanged?.Invoke(this, new TextChangedEventArgs(next, 0, old.Length, next.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(null));
        }

        public void SetText(int resid)
        {
            SetText(Context.GetString(resid));
        }

        public void Append(string value)
        {
            SetText(text + value);
        }

        public string Hint { get; set; }

        public void SetHint(int resid)
        {
            Hint = Context.GetString(resid);
        }

        public string Error { get; set; }

        public void SetError(string error)
        {
            Error = error;
        }

        public int Length()
        {
            return text.Length;
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>The keyboard's action key (Done, Go...): raises EditorAction.</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            // Only raises EditorAction in this stub; in Android, an action no listener handles
            // also moves focus for Next and Previous and hides the soft keyboard for Done.
            EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode, null));
        }

        public ImeAction ImeOptions { get; set; }

        public InputTypes InputType { get; set; }

        public int MaxLines { get; set; } = int.MaxValue;

        public void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }

        public void SetLines(int lines)
        {
            // Sets only the maximum here, unlike Android, where SetLines fixes both the minimum
            // and maximum line count so the view is exactly that many lines tall.
            MaxLines = lines;
        }

        public void SetSingleLine(bool singleLine)
        {
            MaxLines = singleLine ? 1 : int.MaxValue;
        }

        public void SetSingleLine()
        {
            MaxLines = 1;
        }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public Typeface Typeface { get; private set; }

        public void SetTypeface(Typeface tf)
        {
            Typeface = tf;
        }

        /// <summary>
        /// The style is ignored in this stub, unlike Android, which applies its bold or italic
        /// parts and fakes them when the typeface lacks them.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
        }

        public int CurrentTextColor { get; private set; } = unchecked((int)0xFF757575);

        /// <summary>Stand-in only: the text colour as a Color.</summary>
        public Color TextColor
        {
            get { return new Color(CurrentTextColor); }
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color.ToArgb();
            Invalidate();
        }

        /// <summary>
        /// Keeps only the list's default colour, unlike Android, which keeps the whole list and
        /// shows the colour for the view's current state.
        /// </summary>
        public void SetTextColor(Android.Content.Res.ColorStateList colors)
        {
            CurrentTextColor = colors.DefaultColor;
        }

        /// <summary>
        /// Does nothing in this stub; Android sets the colour the hint is drawn in.
        /// </summary>
        public void SetHintTextColor(Color color)
        {
        }

        /// <summary>The text size in pixels (set in sp).</summary>
        public float TextSize
        {
            get { return textSizePx; }
            set { SetTextSize(ComplexUnitType.Sp, value); }
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            textSizePx = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
            RequestLayout();
        }

        /// <summary>
        /// Does nothing in this stub; Android shows the text in capitals when allCaps is true.
        /// </summary>
        public void SetAllCaps(bool allCaps)
        {
        }

        public PaintFlags PaintFlags { get; set; }

        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        /// <summary>
        /// Does nothing in this stub; Android loads the drawables from these resource ids and shows
        /// them around the text, with 0 meaning none.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
        }

        /// <summary>Lines the text takes at this width (each character about half the text size wide).</summary>
        internal int LineCount(int width)
        {
            string shown = text.Length > 0 ? text : (Hint ?? "");
            float charWidth = Math.Max(1f, textSizePx * 0.5f);
            int perLine = Math.Max(1, (int)(Math.Max(1, width - PaddingLeft - PaddingRight) / charWidth));
            int lines = 0;
            foreach (string paragraph in shown.Split('\n'))
            {
                lines += Math.Max(1, (paragraph.Length + perLine - 1) / perLine);
            }
            return Math.Min(Math.Max(1, lines), MaxLines);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            string shown = text.Length > 0 ? text : (Hint ?? "");
            int longest = 0;
            foreach (string paragraph in shown.Split('\n'))
            {
                longest = Math.Max(longest, paragraph.Length);
            }
            // Sizes come from fixed ratios of the text size, unlike Android, which measures the
            // glyphs with the paint and typeface.
            int contentWidth = (int)Math.Ceiling(longest * textSizePx * 0.5f) + PaddingLeft + PaddingRight;
            int width = ResolveSize(Math.Max(contentWidth, SuggestedMinimumWidth), widthMeasureSpec);
            int contentHeight = (int)Math.Ceiling(LineCount(width) * textSizePx * 1.2f) + PaddingTop + PaddingBottom;
            int height = ResolveSize(Math.Max(contentHeight, SuggestedMinimumHeight), heightMeasureSpec);
            SetMeasuredDimension(width, height);
        }

        /// <summary>Argument of the EditorAction event.</summary>
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }

    /// <summary>
    /// An editable text field.
    /// </summary>
    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
            Focusable = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Focusable = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
            Clickable = true;
        }

        internal override float DefaultTextSizeSp
        {
            get { return 18f; }
        }

        /// <summary>
        /// Does nothing in this stub; Android moves the cursor to index and throws when it is
        /// outside the text.
        /// </summary>
        public void SetSelection(int index)
        {
        }

        /// <summary>
        /// Does nothing in this stub; Android selects the whole text.
        /// </summary>
        public void SelectAll()
        {
        }
    }

    /// <summary>
    /// A push button.
    /// </summary>
    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
            Init();
        }

        public Button(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init();
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        private void Init()
        {
            Clickable = true;
            Focusable = true;
            SetMinimumHeight((int)(48 * Resources.DisplayMetrics.Density));
            Gravity = GravityFlags.Center;
        }
    }
}

namespace Android.Views.InputMethods
{
    /// <summary>
    /// Actions of the keyboard's action key.
    /// </summary>
    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7
    }

    /// <summary>
    /// The soft keyboard.
    /// </summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            return true;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            return true;
        }
    }

    /// <summary>Flags of HideSoftInputFromWindow.</summary>
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    /// <summary>Flags of ShowSoftInput.</summary>
    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }
}
