/*
 * Edit text that clears focus on the current activity when the Back key goes down while the input
 * method is accepting text, and then leaves the key to the normal pre-IME handling.
 */
namespace WelriVio.UI.Controls
{
    using System;

    using Android.Content;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Views.InputMethods;

    using AndroidX.AppCompat.Widget;

    using WelriVio.UI.Helpers;

    public class UmaEditText : AppCompatEditText
    {
        public UmaEditText(Context context)
            : base(context)
        {
        }

        public UmaEditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public UmaEditText(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only the key-down of Back counts, and only while the keyboard is taking text, so the
            // matching key-up does not trigger it again.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down && ((InputMethodManager)Context.GetSystemService(Context.InputMethodService)).IsAcceptingText)
            {
                NavigationHelper.ClearFocusOnCurrentActivity(this.Context);
            }

            // The base result is always returned, so clearing focus adds nothing to the return
            // value.
            return base.OnKeyPreIme(keyCode, e);
        }
    }
}
