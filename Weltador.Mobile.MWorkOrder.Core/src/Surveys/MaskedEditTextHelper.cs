using System.Linq;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    /// <summary>
    /// Tracks text typed against a mask in which '%' accepts an ASCII letter or a digit, '#' a digit
    /// and '_' an ASCII letter. Every other mask character is fixed and must be typed exactly.
    /// </summary>
    public class MaskedEditTextHelper
    {
        public const char AlphaNumericMarker = '%';
        public const char NumericMarker = '#';
        public const char AlphaMarker = '_';
        public const char DisplayMarker = '•';
        public const int NotSet = -1;

        private static char[] _editableChars = { AlphaNumericMarker, NumericMarker, AlphaMarker };

        /// <summary>
        /// NotSet until an edit or positioning call sets where the UI should put the cursor.
        /// </summary>
        public int InsertPosition { get; private set; } = NotSet;

        public MaskedEditTextHelper(string mask, string text)
        {
            // A null mask or text is treated as empty, so an invalid mask gives an empty
            // DisplayMask and Text.
            Mask = mask ?? string.Empty;
            Text = text ?? string.Empty;
            Initialize();
        }

        #region Interface

        /// <summary>
        /// Get number of editable characters in mask 
        /// </summary>
        /// <returns>0 if mask is invalid.</returns>
        public int NumberOfEditableCharacters
        {
            get
            {
                // Counting markers in DisplayMask works only because ValidateMask rejects masks
                // that already contain the display marker.
                return DisplayMask.ToCharArray().Count(i => i == DisplayMarker);
            }
        }

        public string ErrorMessage { get; private set; }

        public string Mask { get; private set; }

        public string DisplayMask { get; private set; }

        /// <summary>
        /// Get masked text entered by user.
        /// </summary>        
        public string Text { get; private set; }

        /// <summary>
        /// Indicates whether masked text is complete. Used for validation of a
        /// mandatory mask.
        /// </summary>
        public bool IsComplete
        {
            // Complete means no slot still shows the display marker and every character matches
            // its mask character.
            get { return !TextContainsSpecialChars(Text) && ValidateEditedText(Text); }
        }

        /// <summary>
        /// Indicates whether mask is valid.
        /// </summary>
        public bool IsValidMask { get; private set; }
                
        /// <summary>
        /// Indicates whether user has made any edits after creating
        /// helper.
        /// </summary>
        public bool IsEdited
        {
            // Text starts out equal to DisplayMask when the initial text was rejected, so any
            // typed slot makes this true.
            get { return Text != DisplayMask; }
        }

        /// <summary>
        /// Replaces existing character with new character entered by user.
        /// 
        /// NOTE: If position does not refer to an edittable character we will
        /// try to look further along for edittable character. The next editable
        /// position will be stored in the Position property and can be used by
        /// UI to position cursor.
        /// </summary>
        /// <param name="position">Position of current character.</param>
        /// <param name="character">New character entered by user.</param>
        /// <returns>False if input is invlaid. See <see cref="ErrorMessage">ErrorMessage property</see> 
        /// for details.</returns>
        public bool ChangeCharacter(int position, char character)
        {
            ErrorMessage = string.Empty;

            if (!IsValidMask || !IsValidPosition(position))
                return false;

            // A fixed mask position is skipped forward to the next editable slot; past the last
            // slot the edit is refused.
            if (!IsEditableChar(position))
            {
                int pos = GetNextEditableChar(position);
                if (pos == NotSet)
                    return false;

                position = pos;
            }

            // Replace char at position with character
            var newText = string.Format("{0}{1}{2}", Text.Substring(0, position), character, Text.Substring(position + 1));

            // Unfilled slots still hold the display marker, so the marker is passed as a wildcard
            // and a partly typed text stays valid.
            if (!ValidateEditedText(newText, DisplayMarker))
                return false;
                    
            Text = newText;
            var cursor = GetNextEditableChar(position);
            // After the last slot the cursor goes one past it, e.g. for mask "##-##" a change at 4
            // leaves the cursor at 5.
            InsertPosition = (cursor != NotSet) ? cursor : GetLastEditableChar() + 1;

            return true;
        }

        /// <summary>
        /// Pastes text into the middle of current text.
        /// </summary>
        /// <param name="position">Location to paste at</param>
        /// <param name="length">Length of text to replace</param>
        /// <param name="replacement">Text to paste into masked text.</param>
        /// <returns>False if input is invlaid. See <see cref="ErrorMessage">ErrorMessage property</see> 
        /// for details.</returns>
        public bool Paste(int position, int length, string replacement)
        {
            ErrorMessage = string.Empty;

            // The replacement must be exactly as long as the replaced range so Text keeps the mask
            // length. It may not contain markers.
            if (replacement.Length != length || TextContainsSpecialChars(replacement) || !IsValidPosition(position) ||
                position + length > Text.Length)
                return false;

            // Paste by replacing input'ed text otherwise we might get 
            // text with wrong length
            var newText = Text.Substring(0, position) + replacement + Text.Substring(position + length);
                
            if (!ValidateEditedText(newText, DisplayMarker))
                return false;

            Text = newText;
            // After a paste the cursor goes back to the first editable slot, not to the end of the
            // pasted text.
            InsertPosition = GetFirstEditableChar();

            return true;
        }

        /// <summary>
        /// Sets partial text into the helper.
        /// </summary>
        /// <param name="text">Text to set</param>
        /// <returns>True if text sets succcessfully</returns>
        public bool SetPartialText(string text)
        {
            // Text holds only the editable characters, e.g. "1234" for mask "##-##", and
            // ChangeCharacter skips the fixed ones.
            if(text.Length != NumberOfEditableCharacters)
            return false;

            InsertPosition = 0;
            foreach (var character in text)
            {
                // Each ChangeCharacter call moves InsertPosition on to the next slot. A failure
                // part way leaves the characters already written.
                if (!ChangeCharacter(InsertPosition, character))
                    return false;
            }            

            return true;
        }

        /// <summary>
        /// Implements deletion of character as per backspace key.
        /// </summary>
        /// <param name="position">Position of character backspace was pressed at.</param>
        /// <returns>Character deleted</returns>
        public char Backspace(int position)
        {
            ErrorMessage = string.Empty;
            // The position is not range-checked here; the slot is reset to its display character,
            // which is the fixed character itself for non-editable positions.
            var character = DisplayMask[position];
            Text = ReplaceCharAt(Text, character, position);
            var pos = GetPreviousEditableChar(position);
            // The cursor sits just after the previous editable slot, or at the first slot if there
            // is none.
            InsertPosition = (pos != NotSet) ? pos + 1 : GetFirstEditableChar();

            return character;
        }

        /// <summary>
        /// Implements deletion of character as per Delete key.
        /// </summary>
        /// <param name="position">Position of character Delete was pressed at.</param>
        /// <returns>Character deleted</returns>
        public char Delete(int position)
        {
            ErrorMessage = string.Empty;
            var character = DisplayMask[position];
            Text = ReplaceCharAt(Text, character, position);
            var pos = GetNextEditableChar(position);
            InsertPosition = (pos != NotSet) ? pos : GetLastEditableChar() + 1;

            return character;
        }

        public static bool ValidateMask(string mask)
        {
            // The mask must not contain the display marker, since that marker stands for an
            // unfilled slot in Text.
            return mask != null && !ContainsDisplayMarker(mask) &&
                mask.ToCharArray().Any(i => _editableChars.Contains(i));
        }

        public bool ValidateText(string text)
        {
            return ValidateEditedText(text);
        }

        /// <summary>
        /// Positions cursor to first editable character.
        /// </summary>
        public void PositionToStart()
        {
            InsertPosition = GetFirstEditableChar();
        }

        /// <summary>
        /// Positions cursor to last editable character.
        /// </summary>
        public void PositionToEnd()
        {
            InsertPosition = GetLastEditableChar();
        }

        /// <summary>
        /// Positions cursor to the first occurence of the display character if
        /// anything was entered, otherwise to the first editable character.
        /// </summary>
        public void PositionToLastEdit()
        {
            // If anything was typed this is the first unfilled slot, which is -1 when every slot
            // is filled.
            InsertPosition = Text.ToCharArray().Any(character => character != DisplayMarker)
                ? Text.IndexOf(DisplayMarker)
                : GetFirstEditableChar();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns true if text is null or empty, has editable chars, or has
        /// display characters.
        /// </summary>
        /// <param name="text">Text to check.</param>
        /// <returns>True if text is null or empty, has editable chars, or has
        /// display characters.</returns>
        private bool TextContainsSpecialChars(string text)
        {
            // An empty text, or one still holding markers, counts as not fully entered.
            return (IsNullOrEmpty(text) || ContainsEditableChar(text) || ContainsDisplayMarker(text));
        }

        private static bool IsNullOrEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        private static string ReplaceCharAt(string input, char character, int position)
        {
            var chars = input.ToCharArray();
            chars[position] = character;
            return new string(chars);
        }

        private int GetFirstEditableChar()
        {
            // Starts at -1 so position 0 is checked too.
            return GetNextEditableChar(-1);
        }
        
        private int GetLastEditableChar()
        {
            // Starts at Mask.Length so the last index is checked too.
            return GetPreviousEditableChar(Mask.Length);
        }

        private int GetNextEditableChar(int position)
        {
            for (var i = position + 1; i < Mask.Length; i++)
            {
                if (IsEditableChar(i))
                    return i;
            }

            return NotSet;
        }

        private int GetPreviousEditableChar(int position)
        {
            for (var i = position - 1; i >= 0; i--)
            {
                if (IsEditableChar(i))
                    return i;
            }

            return NotSet;
        }

        private bool ContainsEditableChar(string text)
        {
            for (var i = 0; i < _editableChars.Length; i++)
            {
                if (text.IndexOf(_editableChars[i]) >= 0)
                    return true;
            }

            return false;
        }

        private static bool ContainsDisplayMarker(string text)
        {
            return text.IndexOf(DisplayMarker) >= 0;
        }

        private bool IsEditableChar(int position)
        {
            return IsValidPosition(position) && _editableChars.Contains(Mask[position]);
        }

        private static bool IsAsciiLetter(char character)
        {
            return (character >= 'A' && character <= 'Z') || (character >= 'a' && character <= 'z');
        }

        private static bool IsDigit(char character)
        {
            return character >= '0' && character <= '9';
        }

        private bool IsValidPosition(int position)
        {
            return position >= 0 && position < Mask.Length;
        }

        private bool ValidateEditedText(string text)
        {
            return ValidateEditedText(text, '\0');
        }

        /// <summary>
        /// The wildcard lets partly filled text pass. The '\0' overload in effect requires every
        /// slot to be filled.
        /// </summary>
        private bool ValidateEditedText(string text, char wildCard)
        {
            if (!IsValidMask || IsNullOrEmpty(text) || text.Length != Mask.Length)
                return false;

            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] != wildCard && !ValidateCharacter(this.Mask[i], text[i], i))
                    return false;
            }

            return true;
        }

        private bool ValidateCharacter(char maskCharacter, char character, int position)
        {
            switch (maskCharacter)
            {
                case AlphaNumericMarker:
                    if (IsAsciiLetter(character) || IsDigit(character))
                        return true;

                    SetFirstError(string.Format(Resources.MaskedEditReservedError, position + 1));
                    break;

                case AlphaMarker:
                    if (IsAsciiLetter(character))
                        return true;

                    // Error positions are reported 1-based.
                    SetFirstError(string.Format(Resources.MaskedEditLetterError, position + 1));
                    break;

                case NumericMarker:
                    if (IsDigit(character))
                        return true;

                    SetFirstError(string.Format(Resources.MaskedEditNumberError, position + 1));
                    break;

                default:
                    if (character == maskCharacter)
                        return true;

                    SetFirstError(string.Format(Resources.MaskedEditReservedError, position + 1));
                    break;
            }

            return false;
        }

        private void SetFirstError(string message)
        {
            // Only the first error since the last reset is kept, so the message points at the
            // leftmost bad slot.
            if (string.IsNullOrEmpty(this.ErrorMessage))
                this.ErrorMessage = message;
        }

        private void Initialize()
        {
            this.IsValidMask = ValidateMask(Mask);
            this.DisplayMask = this.IsValidMask
                ? Mask.Replace(AlphaNumericMarker, DisplayMarker).Replace(NumericMarker, DisplayMarker)
                    .Replace(AlphaMarker, DisplayMarker)
                : string.Empty;

            // The initial text is kept only if it is fully entered and valid; otherwise Text
            // starts as the blank DisplayMask.
            this.Text = this.IsValidMask &&
                !TextContainsSpecialChars(Text) && ValidateEditedText(Text, DisplayMarker)
                    ? Text
                    : DisplayMask;
        }

        #endregion
    }
}
