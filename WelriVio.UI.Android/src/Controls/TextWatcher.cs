/*
 * Connects Android's text-change callbacks to the mask helper. BeforeTextChanged and OnTextChanged
 * record the replaced range and the inserted range. AfterTextChanged sorts the edit into a
 * one-character deletion, a one-character insertion, or anything else, and hands it to the helper.
 * It then replaces the whole buffer with the helper's text and moves the cursor. The _formatting
 * flag keeps that rewrite from re-entering the handler or overwriting the recorded ranges.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using WelriVio.UI.Helpers;
using Java.Lang;
using String = System.String;

namespace WelriVio.UI.Controls;

public class TextWatcher : Object, ITextWatcher
{
    private readonly MaskedEditText _editText;
    private readonly MaskedEditTextHelper _maskedText;
    private readonly Context _context;
    
    /// <summary>
    /// Set while AfterTextChanged rewrites the buffer, because s.Replace raises these callbacks
    /// again.
    /// </summary>
    private bool _formatting;

    private int _oldStart;
    private int _oldCount;
    private int _newStart;
    private int _newCount;

    public TextWatcher(Context context, MaskedEditTextHelper maskedText, MaskedEditText editText)
    {
        _context = context;
        _maskedText = maskedText;
        _editText = editText;
    }

    public void AfterTextChanged(IEditable s)
    {
        if (_formatting)
        {
            return;
        }

        _formatting = true;

        try
        {
            // Example: deleting one character gives an old count of 1 and a new count of 0, so it
            // becomes a backspace at _oldStart.
            if (_oldCount == 1 && _newCount == 0)
            {
                _maskedText.Backspace(_oldStart);
            }
            else if (_newStart == _oldStart && _oldCount == 0 && _newCount == 1)
            {
                _maskedText.ChangeCharacter(_newStart, s.CharAt(_newStart));
            }
            else
            {
                // Any other edit takes this path, such as typing one character over a selection of
                // three, or a paste. It passes the removed length and the inserted substring.
                _maskedText.Paste(_oldStart, _oldCount, s.ToString().Substring(_newStart, _newCount));
            }
           
            s.Replace(0, s.Length(), _maskedText.Text, 0, _maskedText.Text.Length);        // text is replace completly due to paste or fast-type scenario
            _editText.PositionCursor(_maskedText.InsertPosition);

            if (!String.IsNullOrEmpty(_maskedText.ErrorMessage))
            {
                //Toast doesn't work without context
                Toast.MakeText(_context, _maskedText.ErrorMessage, ToastLength.Short).Show();
            }
        }
        finally
        {
            // Cleared in finally so that an exception in the helper does not leave every later
            // edit ignored.
            _formatting = false;
        }
    }

    public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
    {
        if (!_formatting)
        {
            // save old values incase they need to be inserted again
            _oldStart = start;
            _oldCount = count;
        }
    }

    public void OnTextChanged(ICharSequence s, int start, int before, int count)
    {
        // save all that is required for general re-mapping
        if (!_formatting)
        {
            _newStart = start;
            _newCount = count;
        }
    }
}
