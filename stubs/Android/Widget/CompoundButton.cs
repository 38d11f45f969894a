// Stand-in for the Android platform: Android.Widget.CompoundButton, CheckBox, RadioButton, RadioGroup and Switch.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// A button with a checked state. A click toggles the state before the Click handlers run;
    /// setting Checked in code raises CheckedChange but not Click.
    /// </summary>
    public abstract class CompoundButton : Button
    {
        private bool isChecked;

        protected CompoundButton(Context context)
            : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            isChecked = AttributeValues.Bool(attrs, "checked", false);
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            isChecked = AttributeValues.Bool(attrs, "checked", false);
        }

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                Invalidate();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public ColorStateList ButtonTintList { get; set; }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        /// <summary>Argument of CheckedChange.</summary>
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    /// <summary>
    /// A check box.
    /// </summary>
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }
    }

    /// <summary>
    /// An on/off switch.
    /// </summary>
    public class Switch : CompoundButton
    {
        public Switch(Context context)
            : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    /// <summary>
    /// A radio button: a click checks it (never unchecks); checking one in a RadioGroup unchecks the others.
    /// </summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context)
            : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public override bool Checked
        {
            get { return base.Checked; }
            set
            {
                bool changed = base.Checked != value;
                base.Checked = value;
                if (changed && value && Parent is RadioGroup group)
                {
                    group.OnChildChecked(this);
                }
            }
        }

        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    /// <summary>
    /// A vertical group of radio buttons of which at most one is checked.
    /// </summary>
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            if (AttributeValues.Get(attrs, "orientation") == null)
            {
                Orientation = Orientation.Vertical;
            }
        }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (child is RadioButton button && button.Checked)
            {
                OnChildChecked(button);
            }
        }

        /// <summary>
        /// Android's Check(-1) clears the group as ClearCheck does; here only a RadioButton that
        /// FindViewById returns gets checked, and any other id changes nothing.
        /// </summary>
        public void Check(int id)
        {
            if (FindViewById(id) is RadioButton button)
            {
                button.Checked = true;
            }
        }

        /// <summary>
        /// Unlike Android, whose ClearCheck raises the group's CheckedChange with -1, this stub
        /// unchecks the buttons and resets the id without raising the group event.
        /// </summary>
        public void ClearCheck()
        {
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton button)
                {
                    button.Checked = false;
                }
            }
            CheckedRadioButtonId = -1;
        }

        internal void OnChildChecked(RadioButton checkedButton)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton button && button != checkedButton)
                {
                    button.Checked = false;
                }
            }
            CheckedRadioButtonId = checkedButton.Id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(checkedButton.Id));
        }

        /// <summary>Argument of CheckedChange.</summary>
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }
}
