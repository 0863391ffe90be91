/*
 * Keeps an Android edit box's content in the format of a mask held by a MaskedEditTextHelper.
 * Setting Mask or Text rebuilds the helper with the other current value and attaches a fresh
 * TextWatcher bound to that helper. The watcher records each edit's range from the before and on
 * callbacks, then in AfterTextChanged classifies it, lets the helper apply it, writes the
 * formatted text back and places the cursor.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Widget;
using Java.Lang;
using Weltador.Mobile.MWorkOrder.Core.Surveys;

namespace Weltador.Mobile.MWorkOrder.Controls
{
   public class MaskedEditText : AppCompatEditText
   {
      private MaskedEditTextHelper _maskedText;
      private TextWatcher _textWatcher;
      public string Mask
      {
         get
         {
            if (_maskedText != null)
            {
               return _maskedText.Mask;
            }

            return string.Empty;

         }

         set
         {
            // Keeps the current text and swaps the mask. Before any setup there is no helper, so
            // the text starts empty.
            Setup(value ,_maskedText == null ? string.Empty : _maskedText.Text);
         }
      }
      public string Text
      {
         get
         {
            if (_maskedText != null)
            {
               return _maskedText.Text;
            }

            return string.Empty;

         }

         set
         {
            // Keeps the current mask and swaps the text, so each assignment rebuilds the helper
            // and watcher.
            Setup(_maskedText == null ? string.Empty : _maskedText.Mask, value);
         }
      }

      public bool IsValidMask
      {
         get { return _maskedText != null && _maskedText.IsValidMask; }
      }

      public bool IsValid
      {
         get { return _maskedText != null && _maskedText.IsComplete; }
      }

      public bool IsEdited
      {
         get { return _maskedText != null && _maskedText.IsEdited; }
      }

      public MaskedEditText(Context context) : base(context)
      {
      }

      public MaskedEditText(Context context, IAttributeSet attrs) : base(context, attrs)
      {
      }

      public MaskedEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
      {
      }

      private void Setup(string mask, string text)
      {
         _maskedText = new MaskedEditTextHelper(mask, text);

         // The old watcher is removed before SetText so that the reset text is not treated as a
         // user edit and fed into the old helper.
         if (_textWatcher != null)
         {
            RemoveTextChangedListener(_textWatcher);
         }

         SetText(_maskedText.Text, BufferType.Normal);

         _textWatcher = new TextWatcher(Context, _maskedText, this);
         AddTextChangedListener(_textWatcher);

         _maskedText.PositionToStart();
         PositionCursor(_maskedText.InsertPosition);
      }

      /// <summary>
      /// Requires Mask or Text to have been set first, since the helper is called directly.
      /// Assigning Text then runs Setup again with the merged text.
      /// </summary>
      public void SetPartialText(string text)
      {
         _maskedText.SetPartialText(text);
         Text = _maskedText.Text;
         PositionCursor(_maskedText.InsertPosition);
      }

      public void PositionCursor(int position)
      {
         // Clamps to the range 0 to the display mask length. For example, with a length of 10, the
         // position 12 becomes 10 and -1 becomes 0.
         int pos = position < 0 ? 0 : position >= _maskedText.DisplayMask.Length ? _maskedText.DisplayMask.Length : position;
         SetSelection(pos, pos);
      }
   }

   public class TextWatcher : Java.Lang.Object, ITextWatcher, INoCopySpan
   {
      private readonly MaskedEditText _editText;
      private readonly MaskedEditTextHelper _maskedText;
      private readonly Context _context;
      /// <summary>
      /// True while this watcher rewrites the buffer, so the callbacks that the rewrite itself
      /// fires are ignored.
      /// </summary>
      private bool _formatting;
      /// <summary>
      /// The old fields come from BeforeTextChanged and the new fields from OnTextChanged for the
      /// same edit.
      /// </summary>
      private int _oldStart, _oldCount, _newStart, _newCount;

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
          
         try {

            // Deleting one character gives an old count of 1 and a new count of 0. Typing one
            // character gives 0 and 1 at the same start. Anything else, such as a paste or a
            // replaced selection, goes to Paste with the inserted substring.
            if (_oldCount == 1 && _newCount == 0)
                _maskedText.Backspace(_oldStart);
            else if (_newStart == _oldStart && _oldCount == 0 && _newCount == 1)
                _maskedText.ChangeCharacter(_newStart, s.CharAt(_newStart));
            else
            {
               _maskedText.Paste(_oldStart, _oldCount, s.ToString().Substring(_newStart, _newCount));
            }

            // Replaces the whole buffer with the helper's formatted text. This would recurse
            // without the flag.
            s.Replace(0, s.Length(), _maskedText.Text, 0, _maskedText.Text.Length);
            _editText.PositionCursor(_maskedText.InsertPosition);

            if (!string.IsNullOrEmpty(_maskedText.ErrorMessage))
            {
               Toast.MakeText(_context, _maskedText.ErrorMessage, ToastLength.Short).Show();
            }
         }
         finally
         {
            _formatting = false;
         }
      }

      public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
      {
         if (_formatting) return;
         _oldStart = start;
         _oldCount = count;
      }

      public void OnTextChanged(ICharSequence s, int start, int before, int count)
      {
         if (_formatting) return;
         _newStart = start;
         _newCount = count;
      }

   }
}
