using System;
using System.Text;

namespace WelriVio.Utility
{
   /// <summary>
   /// Encoder/decoder for Base32 encoding.
   /// </summary>
   public static class Base32Encoder
   {
      // Encoding character set suggested by IETF, http://tools.ietf.org/html/draft-ietf-secsh-transport-17#section-4.1
      private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

      // Character used for padding output.
      const char PadChar = '=';

      /// <summary>
      /// Converts an array of bytes to its equivalent Base32-encoded string.
      /// </summary>
      /// <param name="value">An array of bytes.</param>
      /// <returns>String encoding of the input array using the Base32 encoding.</returns>
      public static string GetString(byte[] value)
      {
         if (value == null)
            return null;

         // Result length includes padding, if any.
         var estLen = ((value.Length + 4) / 5) * 8;
         // Every 5 input bytes give 8 output characters, so 1 byte pads to 8 characters and 6
         // bytes to 16.
         var sb = new StringBuilder(estLen);
         var octet = 0;
         // bitsCount tracks how many bits of the current byte go into the character being built.
         var bitsCount = 5;
         foreach (byte b in value)
         {
            // Add homed bits remaining, 3 for first byte, then 4, then 2, then 1.
            octet |= b >> (8 - bitsCount) & (1 << 5) - 1;
            sb.Append(Base32Alphabet[octet]);
            // When fewer than 4 bits were taken, the byte still holds at least 5 more bits, which
            // make a second full character.
            if (bitsCount < 4)
            {
               // Right align byte to include remaining left-homed bits.
               octet = b >> (3 - bitsCount) & (1 << 5) - 1;
               sb.Append(Base32Alphabet[octet]);
               bitsCount += 5;
            }

            // 8 - 5 = 3 bits of next byte
            // 8 - 6 = 2 bits of next byte
            // 8 - 7 = 1 bit of next byte
            // 8 - 8 = 0 bits of next byte!
            bitsCount = bitsCount - 3;

            // The shift places the remaining less significant bits of the current
            // byte (if any) as the most significant bits for the next iteration.
            // First next byte bits are placed at bit 7, then 6, 5 and 4.
            octet = b << bitsCount & (1 << 5) - 1;
         }

         // Add final bits, if any, plus appropriate padding.
         if (sb.Length < estLen)
         {
            // Leftover bits are flushed as one last character before padding, which only happens
            // when the input length is not a multiple of 5.
            sb.Append(Base32Alphabet[octet]);
            while (sb.Length < estLen)
               sb.Append(PadChar);
         }

         return sb.ToString();
      }

      /// <summary>
      /// Converts a string encoding value to the corresponding byte array.
      /// </summary>
      /// <param name="value">A string value encoded using the Base32 encoding.</param>
      /// <returns>The corresponding array of bytes.</returns>
      /// <remarks>By definition, the trailing character(s) (if any) in a Base32-encoded string
      /// may be the padding character '=', which shall be ignored during decoding.</remarks>
      public static byte[] GetBytes(string value)
      {
         if (value == null)
            return null;

         // Ignore padding, if any.
         value = value.TrimEnd(PadChar);

         // This is (very) close enough to be perfectly accurate.
         var nBytes = (value.Length * 5) / 8;
         var bytes = new byte[nBytes];
         var nextByte = 0;
         var nHomedBits = 8;
         var octet = 0;
         foreach (var c in value)
         {
            // Any character outside A-Z, a-z or 2-7 throws, including spaces and hyphens, so keys
            // must be stripped first.
            int b = Base32Digit(c);
            // nHomedBits is the number of free bits left in the byte being built, starting at 8
            // for an empty byte.
            if (nHomedBits > 5)
            {
               // Not enough bits for this byte; add remaining bits to current octet.
               octet |= b << (nHomedBits - 5);
               nHomedBits -= 5;
            }
            else
            {
               // Add bits required for byte to increment of bit. The shift right puts the
               // unhomed (right-shifted) decoded bits in place, subtracting from 5 gives the
               // number of bits to shift up for the most significant bits of this new byte.
               octet |= b >> (5 - nHomedBits);
               bytes[nextByte++] = (byte)octet;

               // At this point, octet contains the bits not homed when the decoded value was added
               // to the just returned octet. This is added, homed, to the next output byte now.
               octet = b << (3 + nHomedBits);
               // Exactly 8 bits are consumed per output byte, so after a split the new byte has 3
               // plus the previous free bits already taken.
               nHomedBits += 3;
            }
         }

         // Capture last incomplete byte, if any.
         if (nextByte < nBytes)
            bytes[nextByte] = (byte)octet;
         return bytes;
      }

      // Returns the numeric value of a digit in a Base32 string.
      // Argument must be from the valid character set specified by the Base32 encoding.
      private static int Base32Digit(char value)
      {
         if (value < '2')
            throw new ArgumentOutOfRangeException(nameof(value));
         else if (value <= '7')
            return (byte)value - ('2' - 26);         // 2-7 = 26-31 (24+n)

         if (value < 'A')
            throw new ArgumentOutOfRangeException(nameof(value));
         else if (value <= 'Z')
            return (byte)value - 'A';                // A-Z = 0-25 (0+n)

         if (value < 'a')
            throw new ArgumentOutOfRangeException(nameof(value));
         else if (value <= 'z')
            return (byte)value - 'a';                // a-z = 0-25 (0+n)

         throw new ArgumentOutOfRangeException(nameof(value));
      }
   }

   public static class TotpClientExtensions
   {
      public static string GetCode(this TotpClient totpClient, string key, string pin)
      {
         if (key == null)
            throw new ArgumentNullException(nameof(key));
         // The Base32 text is decoded here; invalid characters throw from the decoder before any
         // code is produced.
         return totpClient.GetCode(Base32Encoder.GetBytes(key), pin);
      }
   }
}
