using System;
using System.Globalization;
using System.Linq;

namespace WelriVio.Utility
{
   /// <summary>
   /// Implementation of a TOTP client, transliterated from Oracle's C version
   /// of the same: http://www.oracle.com/technetwork/articles/javase/totp-2177292.html
   /// </summary>
   public class TotpClient
   {
      /// <summary>
      /// Default hash method to use when creating one-time passwords.
      /// </summary>
      public const HashMethod DefaultHash = HashMethod.Default;

      /// <summary>
      /// Default interval in seconds between successive one-time passwords.
      /// </summary>
      public const int DefaultStep = 30;

      /// <summary>
      /// Minimum allowed value for time step in seconds.
      /// </summary>
      public const int MinimumStep = 1;

      /// <summary>
      /// Maximum allowed value for the time step in seconds.
      /// </summary>
      public const int MaximumStep = 120;

      /// <summary>
      /// Default number of digits in an OTP.
      /// </summary>
      public const int DefaultDigits = 6;

      // Reference start time.
      private static readonly DateTime _start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

      // Constant values.
      private readonly HashMethod _hash;
      private readonly long _step;
      private readonly int _modulus;
      private readonly string _format;

      /// <summary>
      /// Instantiates a new TOTP client for the specified time step and OTP length.
      /// </summary>
      /// <param name="hashMethod">Specifies the hash method to be used for OTP calculation.</param>
      /// <param name="step">Specifies the desired OTP update interval in seconds.</param>
      /// <param name="digits">Specifies the desired length of OTPs in digits.</param>
      /// <remarks>Hash method that isn't recognized will reset to HmacSha512. A time step of 0
      /// selects DefaultStep, time steps greater than MaximumStep will be set to MaximumStep and
      /// other step intervals outside the range are set at MinimumStep. Digit lengths other than
      /// 7, 8 or 9 are changed to 6.</remarks>
      public TotpClient(HashMethod hashMethod, int step, int digits)
      {
         // Only Sha1 and HmacSha512 are kept; any other value, including HashMethod.Default, is
         // replaced by HmacSha512.
         _hash = hashMethod == HashMethod.Sha1 || hashMethod == HashMethod.HmacSha512 ? hashMethod : HashMethod.HmacSha512;
         switch (step)
         {
            case 0:
               _step = DefaultStep;
               break;

            default:
               // Both bounds are inclusive, so a step of exactly 120 is kept as is, while any
               // negative step falls to the else branch and becomes MinimumStep.
               if (step >= MinimumStep && step <= MaximumStep)
                  _step = step;
               else if (step > MaximumStep)
                  _step = MaximumStep;
               else
                  _step = MinimumStep;
               break;
         }

         // The modulus is 10 to the power of digits and the format pads with leading zeros, so a
         // 6-digit code of 4821 is returned as "004821".
         switch (digits)
         {
            case 7:
               _modulus = (int)Math.Pow(10, 7); _format = "D7";
               break;

            case 8:
               _modulus = (int)Math.Pow(10, 8); _format = "D8";
               break;

            case 9:
               _modulus = (int)Math.Pow(10, 9); _format = "D9";
               break;

            default:
               _modulus = (int)Math.Pow(10, 6); _format = "D6";
               break;
         }
      }

      public string GetCode(byte[] key, string pin)
      {
         if (key == null)
            throw new ArgumentNullException(nameof(key));
         // The interval comes from the current UTC clock, so two calls straddling a step boundary
         // give different codes.
         return GetCode(key, GetInterval(DateTime.UtcNow), pin);
      }

      public string GetCode(byte[] key, long interval, string pin)
      {
         if (key == null)
            throw new ArgumentNullException(nameof(key));
         // The interval is hashed as an 8-byte big-endian counter, so on little-endian hosts the
         // bytes are reversed before any PIN bytes are appended.
         var intervalBytes = BitConverter.GetBytes(interval);
         var pinBytes = PinServices.PinBytes(pin);
         if (BitConverter.IsLittleEndian)
            Array.Reverse(intervalBytes);
         // A null or empty PIN leaves the message as the bare counter, so both produce the same
         // code.
         if (pinBytes != null && pinBytes.Length != 0)
            intervalBytes = intervalBytes.Concat(pinBytes).ToArray();
         var hash = PlatformServices.CreateHash(_hash, key, intervalBytes);
         // The low four bits of the last hash byte pick an offset of 0 to 15, and four bytes are
         // read from there.
         var offset = hash[hash.Length - 1] & 0xF;
         // Masking the top bit keeps the value non-negative before the modulus, e.g. 0x9A3F1C02
         // becomes 0x1A3F1C02.
         var binary = PlatformServices.NetworkToHostOrder(BitConverter.ToInt32(hash, offset)) & 0x7fffffff;
         return (binary % _modulus).ToString(_format, CultureInfo.InvariantCulture);
      }

      /// <summary>
      /// Returns the update interval value corresponding to a given point in time.
      /// </summary>
      /// <param name="dt">Date/time value for which an update interval is needed.</param>
      /// <returns>Corresponding update interval value.</returns>
      public long GetInterval(DateTime dt)
      {
         // Whole seconds since the Unix epoch are divided by the step; with a 30 second step, 90
         // seconds after the epoch is interval 3.
         return (long)(dt - _start).TotalSeconds / _step;
      }
   }

   // Helper class for processing optional PIN value as a byte array.
   internal static class PinServices
   {
      /// <summary>
      /// A null PIN returns null rather than an empty array, and callers must handle both.
      /// </summary>
      public static byte[] PinBytes(string pin)
      {
         return pin == null ? null : System.Text.Encoding.UTF8.GetBytes(pin);
      }
   }
}
