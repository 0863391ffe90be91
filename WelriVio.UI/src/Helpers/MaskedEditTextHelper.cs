/*
 * Keeps a fixed-length text in step with an input mask in which '%' allows a letter or digit, '#'
 * a digit, '_' a letter, and any other character is a literal that must match itself. Initialize
 * validates the mask, derives DisplayMask by turning each editable slot into the '•' placeholder,
 * and keeps the given text only if it already fills the mask, falling back to DisplayMask
 * otherwise. The editing calls change one slot or a run of characters, accept placeholders where
 * nothing is typed yet and move InsertPosition to the next slot to type into; a rejected letter,
 * digit or literal leaves its first message in ErrorMessage.
 */
namespace WelriVio.UI.Helpers
{
	using WelriVio.Localization;
	using System;
	using System.Linq;
	using System.Text.RegularExpressions;

	public class MaskedEditTextHelper
	{
		public const char AlphaNumericMarker = '%';
		public const char NumericMarker = '#';
		public const char AlphaMarker = '_';
		public const char DisplayMarker = '•';
		/// <summary>
		/// Marks an InsertPosition or search result that has no editable slot.
		/// </summary>
		public const int NotSet = -1;

		private static char[] _editableChars = { AlphaNumericMarker, NumericMarker, AlphaMarker };

		public MaskedEditTextHelper(string mask, string text)
		{
			Mask = mask ?? string.Empty;
			Text = text ?? string.Empty;
			Initialize();
		}

		/// <summary>
		/// Allow accented characters.
		/// </summary>
		public bool AccentedCharsAllowed { get; set; }

		/// <summary>
		/// Counts placeholders in DisplayMask, which equals the editable slots since a valid mask
		/// holds no '•'; an invalid mask gives 0 because DisplayMask is empty.
		/// </summary>
		public int NumberOfEditableCharacters => DisplayMask.ToCharArray().Count(i => i == DisplayMarker);

		public string ErrorMessage { get; private set; }

		public int InsertPosition { get; private set; } = NotSet;

		public string Mask { get; private set; }

		public string DisplayMask { get; private set; }

		public string Text { get; private set; }

		/// <summary>
		/// Complete only when no placeholder or mask marker is left and every character matches the
		/// mask with no wildcard.
		/// </summary>
		public bool IsComplete => !TextContainsSpecialChars(Text) && ValidateEditedText(Text);

		public bool IsValidMask { get; private set; }

		public bool IsEdited => Text != DisplayMask;

		/// <summary>
		/// A literal position sends the character to the next editable slot on its right. The
		/// candidate is validated with '•' as wildcard so unfilled slots pass. E.g. mask "##/##":
		/// writing '5' at 2 lands at 3 and moves InsertPosition to 4; writing at 4 has no slot
		/// after it, so InsertPosition becomes 5, one past the last slot.
		/// </summary>
		public bool ChangeCharacter(int position, char character)
		{
			ErrorMessage = string.Empty;
			if (!IsValidMask) { return false; }
			if (!IsValidPosition(position)) { return false; }

			if (!IsEditableChar(position))
			{
				var nextPosition = GetNextEditableChar(position);
				if (nextPosition == NotSet) { return false; }
				position = nextPosition;
			}

			var replacement = $"{Text.Substring(0, position)}{character}{Text.Substring(position + 1)}";
			if (!ValidateEditedText(replacement, DisplayMarker)) { return false; }

			Text = replacement;
			var x = GetNextEditableChar(position);
			InsertPosition = x == NotSet ? GetLastEditableChar() + 1 : x;

			return true;
		}

		/// <summary>
		/// The replacement must be non-empty, free of markers and placeholders and exactly length
		/// long, so a paste can neither clear slots nor change the text length. On success the
		/// cursor returns to the first editable slot.
		/// </summary>
		public bool Paste(int position, int length, string replacement)
		{
			ErrorMessage = string.Empty;

			if (replacement.Length != length) { return false; }
			if (TextContainsSpecialChars(replacement)) { return false; }
			if (!IsValidPosition(position)) { return false; }
			if (position + length > Text.Length) { return false; }

			var x = Text.Substring(0, position) + replacement + Text.Substring(position + length);

			if (ValidateEditedText(x, DisplayMarker))
			{
				Text = x;
				InsertPosition = GetFirstEditableChar();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Feeds each character through ChangeCharacter from 0, relying on it to skip literals and
		/// advance InsertPosition, e.g. "1234" on mask "##/##" gives "12/34". The length must equal
		/// the editable slot count; on a rejected character it returns false with the earlier
		/// characters already written.
		/// </summary>
		public bool SetPartialText(string text)
		{
			var replacement = text;
			if (replacement.Length != NumberOfEditableCharacters) { return false; }

			InsertPosition = 0;
			foreach (var character in replacement)
			{
				if (!ChangeCharacter(InsertPosition, character)) { return false; }
			}

			return true;
		}

		/// <summary>
		/// Restores the DisplayMask character at position (a placeholder for a slot, or the literal
		/// itself) and puts the cursor just after the previous editable slot, e.g. backspace at 3
		/// on "12/34" gives "12/•4" with InsertPosition 2. position must lie inside DisplayMask.
		/// </summary>
		public char Backspace(int position)
		{
			ErrorMessage = string.Empty;

			var displayChar = DisplayMask[position];
			Text = ReplaceCharAt(Text, displayChar, position);
			var x = GetPreviousEditableChar(position);
			InsertPosition = x == NotSet ? GetFirstEditableChar() : x + 1;
			return displayChar;
		}

		/// <summary>
		/// Same restore as Backspace, but the cursor moves to the next editable slot, or one past
		/// the last slot when none follows.
		/// </summary>
		public char Delete(int position)
		{
			ErrorMessage = string.Empty;

			var displayChar = DisplayMask[position];
			Text = ReplaceCharAt(Text, displayChar, position);
			var x = GetNextEditableChar(position);
			InsertPosition = x == NotSet ? GetLastEditableChar() + 1 : x;

			return displayChar;
		}

		/// <summary>
		/// A mask is valid when it holds no '•', which could not be told apart from a placeholder,
		/// and at least one editable marker.
		/// </summary>
		public static bool ValidateMask(string mask)
		{
			if (mask == null) { return false; }

			var result = !ContainsDisplayMarker(mask);
			result = result && mask.ToCharArray().Any(i => _editableChars.Contains(i));

			return result;
		}

		/// <summary>
		/// Unlike the editing calls, this does not clear ErrorMessage first, so a message is
		/// recorded only if none is already pending.
		/// </summary>
		public bool ValidateText(string text) => ValidateEditedText(text);

		public void PositionToStart() => InsertPosition = GetFirstEditableChar();

		/// <summary>
		/// Unlike ChangeCharacter and Delete, this puts the cursor on the last slot, not one past
		/// it.
		/// </summary>
		public void PositionToEnd() => InsertPosition = GetLastEditableChar();

		/// <summary>
		/// Places the input cursor after the most recently input text.
		/// </summary>
		public void PositionToLastEdit()
		{
			if (Text.ToCharArray().Any(character => character != DisplayMarker))
			{
				// IndexOf returns -1, equal to NotSet, when no placeholder is left.
				InsertPosition = Text.IndexOf(DisplayMarker);
			}
			else
			{
				InsertPosition = GetFirstEditableChar();
			}
		}

		private bool TextContainsSpecialChars(string text)
		{
			// Null or empty text counts as special too, so it is never accepted as a paste or as
			// initial text.
			return IsNullOrEmpty(text) || ContainsEditableChar(text) || ContainsDisplayMarker(text);
		}

		private static bool IsNullOrEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		private static string ReplaceCharAt(string input, char character, int position)
		{
			var charArray = input.ToCharArray();
			charArray[position] = character;
			return new string(charArray);
		}

		private int GetFirstEditableChar()
		{
			// Searching from NotSet (-1) starts the scan at index 0; GetLastEditableChar likewise
			// scans back from Mask.Length.
			return GetNextEditableChar(NotSet);
		}

		private int GetLastEditableChar()
		{
			return GetPreviousEditableChar(Mask.Length);
		}

		private int GetNextEditableChar(int position)
		{
			for (var i = position + 1; i < Mask.Length; i++)
			{
				if (IsEditableChar(i))
				{
					return i;
				}
			}
			return NotSet;
		}

		private int GetPreviousEditableChar(int position)
		{
			for (var i = position - 1; i >= 0; i--)
			{
				if (IsEditableChar(i))
				{
					return i;
				}
			}
			return NotSet;
		}

		private bool ContainsEditableChar(string text)
		{
			for (var i = 0; i < _editableChars.Length; i++)
			{
				if (text.IndexOf(_editableChars[i]) >= 0)
				{ return true; }
			}

			return false;
		}

		private static bool ContainsDisplayMarker(string text)
		{
			return text.IndexOf(DisplayMarker) >= 0;
		}

		private bool IsEditableChar(int position)
		{
			// The bounds check lets the next and previous searches stop at the mask ends without
			// extra tests.
			return IsValidPosition(position) && _editableChars.Contains(Mask[position]);
		}

		private bool IsValidLetter(char character)
		{
			// With accented letters allowed, any letter in the Basic Latin or Latin-1 Supplement
			// Unicode blocks passes; otherwise only ASCII A to Z and a to z do.
			if (AccentedCharsAllowed && char.IsLetter(character))
			{
                return Regex.IsMatch(character.ToString(), @"\p{IsBasicLatin}|\p{IsLatin-1Supplement}", RegexOptions.None, TimeSpan.FromSeconds(10));
			}

			return character >= 'A' && character <= 'Z' ||
				   character >= 'a' && character <= 'z';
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

		private bool ValidateEditedText(string text, char wildCard)
		{
			if (!IsValidMask) { return false; }
			// Text must be exactly as long as the mask, since each character is checked against
			// the mask character at the same index.
			if (IsNullOrEmpty(text) || text.Length != Mask.Length) { return false; }

			for (var i = 0; i < text.Length; i++)
			{
				// A character equal to the wildcard is accepted without calling ValidateCharacter,
				// so it records no error message.
				var isNotWildcard = text[i] != wildCard;
				var failsMask = isNotWildcard && !ValidateCharacter(Mask[i], text[i], i);
				if (isNotWildcard && failsMask) { return false; }
			}

			return true;
		}

		private bool ValidateCharacter(char maskCharacter, char character, int position)
		{
			switch (maskCharacter)
			{
				case AlphaNumericMarker:
					// A failing alphanumeric slot records no message, unlike the other cases.
					return IsValidLetter(character) || IsDigit(character);

				case AlphaMarker:
					if (IsValidLetter(character)) { return true; }
					// Positions in the messages are 1-based.
					SetFirstError(string.Format(Strings.MaskedEditLetterError, position + 1));
					return false;

				case NumericMarker:
					if (IsDigit(character)) { return true; }
					SetFirstError(string.Format(Strings.MaskedEditNumberError, position + 1));
					return false;

				default:
					if (character == maskCharacter) { return true; }
					SetFirstError(string.Format(Strings.MaskedEditReservedError, position + 1));
					return false;
			}
		}

		private void SetFirstError(string message)
		{
			// If we get more than one error in a single keypress only return the first
			if (string.IsNullOrEmpty(ErrorMessage))
				ErrorMessage = message;
		}

		private void Initialize()
		{
			IsValidMask = ValidateMask(Mask);

			DisplayMask = IsValidMask ?
						  Mask.
						  Replace(AlphaNumericMarker, DisplayMarker).
						  Replace(NumericMarker, DisplayMarker).
						  Replace(AlphaMarker, DisplayMarker)
						  : string.Empty;

			// The given text is kept only if every slot is filled and every literal matches, e.g.
			// mask "##/##" keeps "12/34" but replaces "1•/34" or "12-34" with "••/••".
			Text = (IsValidMask && !TextContainsSpecialChars(Text) && ValidateEditedText(Text, DisplayMarker)) ? Text : DisplayMask;
		}
	}
}
