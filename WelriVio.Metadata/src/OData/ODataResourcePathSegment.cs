/*
 * Parses one path segment of the form Name or Name(key,...) into a resource name and an ordered
 * list of key name/value pairs. The constructor moves a shared cursor through the text:
 * ReadResourceName stops at the first '(', and ReadKeyStart and ReadKeyEnd consume the brackets.
 * ReadKeyValue is called until it sees ')', each call reading one literal through ReadValue and
 * ReadString and converting it with ODataUtils. A malformed bracket or an unterminated quote
 * raises ArgumentException.
 */
using Microsoft.OData;
using Microsoft.OData.UriParser;

using System;
using System.Collections.Generic;
using System.Text;

namespace WelriVio.Metadata.OData
{
   public sealed class ODataResourcePathSegment
   {
      /// <summary>
      /// Keys keep the order they have in the path. A positional key, as in Orders(5), is stored
      /// with a null name.
      /// </summary>
      readonly List<KeyValuePair<String, Object>> _resourceKey = new List<KeyValuePair<string, object>>();

      public ODataResourcePathSegment(String segment)
      {
         ResourceName = ReadResourceName(segment, out int pos);
         if (pos < segment.Length)
         {
            ReadKeyStart(segment, ref pos);
            while (ReadKeyValue(segment, ref pos))
               ;
            ReadKeyEnd(segment, ref pos);
         }
      }

      public String ResourceName { get; }

      public IReadOnlyList<KeyValuePair<String, Object>> ResourceKey => _resourceKey;

      private String ReadResourceName(String str, out int pos)
      {
         String result;
         var i = str.IndexOf('(');
         if (i >= 0)
         {
            result = str.Substring(0, i);
            pos = i;
         }
         else
         {
            result = str;
            pos = str.Length;
         }
         return result;
      }

      private void ReadKeyStart(String str, ref int pos)
      {
         if (str[pos] != '(')
            Fail();
         pos++;
      }

      private void ReadKeyEnd(String str, ref int pos)
      {
         if (str[pos] != ')')
            Fail();
         pos++;
      }

      private Boolean ReadKeyValue(String str, ref int pos)
      {
         if (str[pos] == ')')
            return false;

         if (str[pos] == ',')
            pos++;

         String name = null;
         var i = str.IndexOf('=', pos);
         if (i >= 0)
         {
            // A quote before the '=' means the '=' lies inside a string value, so no name is taken
            // and the key is treated as positional.
            var j = str.IndexOf('\'', pos, i - pos);
            if (j < 0)
            {
               name = str.Substring(pos, i - pos);
               pos = i + 1;
            }
         }

         var value = ODataUtils.ConvertFromUriLiteral(ReadValue(str, ref pos));
         var keyValue = new KeyValuePair<String, Object>(name, value);
         _resourceKey.Add(keyValue);

         return true;
      }

      private String ReadValue(String str, ref int pos)
      {
         if (str.Length <= pos)
            return String.Empty;

         var sb = new StringBuilder();
         while (pos < str.Length)
         {
            var c = str[pos];

            if (c == ',' || c == ')')
                break;

            if (c == '\'')
            {
               var s = ReadString(str, pos);
               sb.Append(s);
               // ReadString returns the literal exactly as written, with its quotes and doubled
               // quotes, so its length equals the number of characters consumed.
               pos += s.Length;
            }
            else
            {
               sb.Append(c);
               pos++;
            }
         }
         return sb.ToString();
      }

      private static String ReadString(String str, int pos)
      {
         if (str[pos] != '\'')
            Fail();
         var sb = new StringBuilder();
         sb.Append('\'');
         pos++;

         while (true)
         {
            if (pos >= str.Length)
               Fail();

            var c = str[pos];
            sb.Append(c);
            pos++;

            if (c == '\'')
            {
               // A doubled quote is an escaped quote inside the string, while a quote followed by
               // anything else closes it, so 'O''Neil' comes back unchanged.
               if (pos >= str.Length || str[pos] != '\'')
                  break;

               sb.Append('\'');
               pos++;
            }
         }
         return sb.ToString();
      }

      private static void Fail()
      {
         throw new ArgumentException("Invalid OData resource path");
      }

      public override String ToString()
      {
         return ResourceName;
      }
   }
}
