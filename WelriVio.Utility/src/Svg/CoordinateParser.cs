/*
 * Walks one path command's text with a single cursor, _position, which TryGetFloat and TryGetBool
 * move past each value they read. Callers pull values in the command's order and stop at the first
 * false. A failed read only skips separators and leaves the cursor on the character that stopped
 * it.
 */
using System.Globalization;

namespace WelriVio.Utility.Svg
{
   /// <summary>
   /// Reads the numbers and flags of one path command in turn. Numbers may be split by spaces,
   /// commas, a sign or a second decimal point ("10-5", ".5.5"); arc flags may run on ("11").
   /// </summary>
   public class CoordinateParser
   {
      private readonly string _coords;
      private int _position;

      public CoordinateParser(string coords)
      {
         // Only the first character is checked, so with whitespace before the letter the letter
         // stays and the first TryGetFloat fails on it.
         _coords = coords ?? string.Empty;
         // The command letter itself is not a coordinate.
         if (_coords.Length > 0 && char.IsLetter(_coords[0]))
            _position = 1;
      }

      public bool TryGetBool(out bool result)
      {
         SkipSeparators();
         // Takes exactly one character, so "11" yields true twice.
         if (_position < _coords.Length && (_coords[_position] == '0' || _coords[_position] == '1'))
         {
            result = _coords[_position] == '1';
            _position++;
            return true;
         }

         result = false;
         return false;
      }

      public bool TryGetFloat(out float result)
      {
         SkipSeparators();
         // Scans on a copy of the cursor: in "10-5" the scan stops at '-' and reads 10, then the
         // next call reads -5; in ".5.5" the second point ends the first number.
         int i = _position;
         if (i < _coords.Length && (_coords[i] == '+' || _coords[i] == '-'))
            i++;
         int digits = SkipDigits(ref i);
         if (i < _coords.Length && _coords[i] == '.')
         {
            i++;
            digits += SkipDigits(ref i);
         }

         // A bare sign or point has no digits and fails without moving the cursor.
         if (digits == 0)
         {
            result = 0;
            return false;
         }

         // An exponent counts only with digits after it: "2e3" reads 2000, but "2e" stops before
         // the 'e'.
         if (i < _coords.Length && (_coords[i] == 'e' || _coords[i] == 'E'))
         {
            int e = i + 1;
            if (e < _coords.Length && (_coords[e] == '+' || _coords[e] == '-'))
               e++;
            if (SkipDigits(ref e) > 0)
               i = e;
         }

         if (!float.TryParse(_coords.Substring(_position, i - _position), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            return false;
         _position = i;
         return true;
      }

      private int SkipDigits(ref int i)
      {
         int start = i;
         while (i < _coords.Length && char.IsDigit(_coords[i]))
            i++;
         return i - start;
      }

      private void SkipSeparators()
      {
         while (_position < _coords.Length && (char.IsWhiteSpace(_coords[_position]) || _coords[_position] == ','))
            _position++;
      }
   }
}
