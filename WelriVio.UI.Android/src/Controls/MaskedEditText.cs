/*
 * Keeps an edit box's text in the shape of a mask. Setting Mask builds a new MaskedEditTextHelper
 * from the new mask and the current text, and carries over the accented-characters flag. It then
 * swaps in a fresh TextWatcher bound to that helper, shows the helper's text and puts the cursor
 * at the helper's starting insert position. PositionCursor reads the helper, so Mask must have
 * been set first.
 */
using Android.Content;
using Android.Util;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Edit box whose text keeps the shape of a mask; the mask and the text are held in one
    /// MaskedEditTextHelper, rebuilt when either changes.
    /// </summary>
    public class MaskedEditText : UmaEditText
    {
        private MaskedEditTextHelper _maskedText;
        private TextWatcher _textWatcher;
        private bool _accentedCharsAllowed;

        public MaskedEditText(Context context) : base(context)
        {
        }

        public MaskedEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MaskedEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public string Mask
        {
            get => _maskedText?.Mask ?? string.Empty;
            // Changing the mask keeps the current text; before any mask exists, it starts from an
            // empty string.
            set => Setup(value, _maskedText?.Text ?? string.Empty);
        }

        public bool AccentedCharsAllowed
        {
            get => _accentedCharsAllowed;
            set
            {
                // The flag is stored even without a helper, so Setup can hand it to the next one.
                _accentedCharsAllowed = value;
                if (_maskedText != null)
                    _maskedText.AccentedCharsAllowed = value;
            }
        }

        private void Setup(string mask, string text)
        {
            _maskedText = new MaskedEditTextHelper(mask, text) { AccentedCharsAllowed = _accentedCharsAllowed };
            // No watcher is attached while SetText runs, so showing the helper's text triggers
            // neither the old watcher nor the new one.
            if (_textWatcher != null)
                RemoveTextChangedListener(_textWatcher);
            SetText(_maskedText.Text, BufferType.Normal);
            _textWatcher = new TextWatcher(Context, _maskedText, this);
            AddTextChangedListener(_textWatcher);
            _maskedText.PositionToStart();
            PositionCursor(_maskedText.InsertPosition);
        }

        /// <summary>
        /// Puts the cursor at the position, kept within the shown text.
        /// </summary>
        public void PositionCursor(int position)
        {
            var length = _maskedText.DisplayMask.Length;
            // Clamps to 0..length; with a 10-character display mask, -3 gives 0 and 12 gives 10.
            var pos = position < 0 ? 0 : position >= length ? length : position;
            SetSelection(pos, pos);
        }
    }
}
