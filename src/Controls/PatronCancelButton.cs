/*
 * A PatronButton variant whose enabled color comes from LoadedData.CancelButtonColor. Both
 * constructors pass straight to the base class.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using TemplateApp.Utilities;

namespace TemplateApp.Controls
{
	public class PatronCancelButton : PatronButton
	{
        protected override Color EnabledColor => LoadedData.CancelButtonColor;

        public PatronCancelButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public PatronCancelButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}
}
