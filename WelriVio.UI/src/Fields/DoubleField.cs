/*
 * Formats, cleans and parses double values for numeric entry. With NumberFormat set to Percentage,
 * the stored value is a fraction and Value shows it times 100, so a stored 0.25 reads as 25.
 * FormatValue uses StringFormat when one is set, and otherwise FormatDouble with DecimalPlaces and
 * NumberFormat. CleanInput strips typed text down to one leading minus, digits and one decimal
 * separator within digit limits, and TryParseInput accepts text only if cleaning leaves it
 * unchanged.
 */
using WelriVio.Database;
using WelriVio.Localization;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WelriVio.UI.Fields
{
   public class DoubleField : SliderCapableEntryField, ISignedField
   {

      /// <summary>
      /// Serves as the default digit and decimal limit in CleanInput and as the fixed number of
      /// decimals printed before trimming in FormatDouble.
      /// </summary>
      private const int MaxPrecision = 15;
      
      private int? _decimalPlaces;
      private bool _isSigned;
      private NumberFormat _numberFormat;

      private object _value;

      public int? DecimalPlaces
      {
         get
         {
            return _decimalPlaces;
         }
         set
         {
            if (_decimalPlaces != value)
            {
               _decimalPlaces = value;
               OnPropertyChanged(nameof(DecimalPlaces));
            }
         }
      }

      public bool IsSigned
      {
         get
         {
            return _isSigned;
         }
         set
         {
            if (_isSigned != value)
            {
               _isSigned = value;
               OnPropertyChanged(nameof(IsSigned));
            }
         }
      }

      public NumberFormat NumberFormat
      {
         get
         {
            return _numberFormat;
         }
         set
         {
            if (_numberFormat != value)
            {
               _numberFormat = value;
               OnPropertyChanged(nameof(NumberFormat));
            }
         }
      }

      public override object Value
      {
         get
         {
            _value = base.Value;
            if (NumberFormat == NumberFormat.Percentage && _value != null && _value is double)
            {
               return (double)_value * 100;
            }
            else
            {
               return _value;
            }
         }
         set
         {
            // Only a boxed double is divided by 100; an int or any other type is stored as given.
            if (NumberFormat == NumberFormat.Percentage && value != null && value is double)
            {
               _value = (double)value / 100;
               base.Value = _value;
            }
            else
            {
               _value = value;
               base.Value = _value;
            }
         }
      }

      public DoubleField()
      {
         FieldType = "DoubleField";
         MinimumSliderValue = double.MinValue;
         MaximumSliderValue = double.MaxValue;
      }

      public override string FormatValue(object value)
      {
         if (value == null)
         {
            return string.Empty;
         }

         if (value is double)
         {
            return FormatDouble((double)value);
         }
         else if (value is Nullable<double>)
         {
            var nullableDouble = (Nullable<double>)value;
            return FormatDouble(nullableDouble.Value);
         }
         else
         {
            return value.ToString();
         }
      }

      public string FormatValueForInput()
      {
         // Value is read through the getter, so a percentage shows here as 25 rather than 0.25; a
         // non-double value gives an empty string.
         double? doubleValue = Value is double? ? (double?)Value : (double?)null;
         return FormatDouble(doubleValue, DecimalPlaces, NumberFormat.Unformatted);
      }

      private string FormatDouble(double doubleValue)
      {
         if (String.IsNullOrEmpty(this.StringFormat))
         {
            return FormatDouble(doubleValue, this.DecimalPlaces, this.NumberFormat);
         }
         else
         {
            return doubleValue.ToString(this.StringFormat, CultureInfo.CurrentCulture);
         }
      }

      public static string FormatDouble(double? value, int? decimalPlaces)
      {
         return FormatDouble(value, decimalPlaces, NumberFormat.Unformatted);
      }

      public static string FormatDouble(double? value, int? decimalPlaces, NumberFormat format)
      {
         if (!value.HasValue)
         {
            return string.Empty;
         }
         string result;

         // "P" multiplies by 100, so the value is divided first and 25 prints as 25 percent in the
         // current culture. decimalPlaces is not used for Percentage, Decimal or Currency.
         if (format == NumberFormat.Percentage)
         {
            double percentValue = value.Value / 100;
            return percentValue.ToString("P");
         }

         if (format == NumberFormat.Decimal)
         {
            return value.Value.ToString("N");
         }

         if (format == NumberFormat.Currency)
         {
            // Currency is plain two-decimal fixed point, with no currency symbol.
            return value.Value.ToString("F2");
         }

         // A non-negative decimalPlaces fixes that many digits. Zero returns at once, so the
         // trimming below cannot strip the zeros of a whole number such as "10".
         if (decimalPlaces.HasValue && decimalPlaces.Value >= 0)
         {
            result = value.Value.ToString("F" + decimalPlaces.Value.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
            if (decimalPlaces.Value == 0)
            {
               return result;
            }
         }
         else
         {
            // The device prints a double to 15 significant digits, as decimal does; this runtime prints its
            // exact binary digits, 2 x 15.4 as "30.800000000000001".
            result = ((decimal)value.Value).ToString("F" + MaxPrecision.ToString(), CultureInfo.CurrentCulture);
         }

         // Trailing zeros are removed, then any separator left dangling, so 3.000 gives "3", 2.50
         // gives "2.5", and 100.00 gives "100".
         result = result.TrimEnd('0');
         result = result.TrimEnd(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray());
         return result;
      }

      public static string CleanInput(string input, int? precision, int? scale, bool? isSigned)
      {
         if (input == null)
         {
            return null;
         }

         // A null precision or scale falls back to 15, and a null isSigned allows negatives.
         int maxNumberOfDigits = (precision ?? DoubleField.MaxPrecision);
         int maxNumberOfDecimals = (scale ?? DoubleField.MaxPrecision);
         bool usesDecimals = maxNumberOfDecimals > 0;
         bool allowNegatives = isSigned ?? true;
         
         StringBuilder result = new StringBuilder();
         NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
         bool decimalSeparatorFound = false;
         int numberOfDigits = 0;
         int numberOfDecimals = 0;

         for (int i = 0; i < input.Length; i++)
         {
            char currentChar = input[i];

            // A minus sign is kept only as the very first output character and only when negatives
            // are allowed; any other minus is dropped.
            if (result.Length == 0 && currentChar.ToString() == numberFormat.NegativeSign)
            {
               if (allowNegatives)
               {
                  result.Append(currentChar);
               }

               continue;
            }

            // Digits after the separator count against both limits, and reaching either limit
            // stops the scan and discards the rest. With precision 4, scale 2 and "12.345", the 4
            // brings the digits to 4 and the decimals to 2, giving "12.34".
            if (Char.IsDigit(currentChar))
            {
               result.Append(currentChar);
               numberOfDigits++;

               if ((decimalSeparatorFound) && (usesDecimals))
               {
                  numberOfDecimals++;

                  if (numberOfDecimals >= maxNumberOfDecimals)
                  {
                     break;
                  }
               }

               if (numberOfDigits >= maxNumberOfDigits)
               {
                  break;
               }

               continue;
            }
            
            // Only the first current-culture decimal separator is kept, and none at all when scale
            // is 0; group separators, letters and other characters are dropped.
            if ((usesDecimals) &&
                (!decimalSeparatorFound) &&
                (currentChar.ToString() == numberFormat.NumberDecimalSeparator))
            {
               decimalSeparatorFound = true; 
               result.Append(currentChar);

               continue;
            }
         }

         return result.ToString();
      }

      public static bool TryParseInput(string input, int? decimalPlaces,  bool? isSigned, out double? value)
      {
         value = null;
         // Empty text and a lone minus sign (unless isSigned is false) count as valid partial
         // input with a null value.
         if (string.IsNullOrEmpty(input))
         {
            return true;
         }

         NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
         if (isSigned != false && input == numberFormat.NegativeSign)
         {
            return true;
         }

         // Cleaning here limits decimals but not total digits. Any character it would drop makes
         // the input invalid, so "1,000" fails in a culture whose decimal separator is ".".
         string cleanedInput = CleanInput(input, null, decimalPlaces, isSigned);
         if (input != cleanedInput)
         {
            return false;
         }

         double doubleNumber;

         // The original text is parsed, and when decimalPlaces is given the result is passed
         // through Math.Round to that many places.
         if (double.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out doubleNumber))
         {
            value = doubleNumber;
            if (decimalPlaces != null)
            {
               value = Math.Round(doubleNumber, decimalPlaces.Value);
            }

            return true;
         }

         return false;
      }
   }
}
