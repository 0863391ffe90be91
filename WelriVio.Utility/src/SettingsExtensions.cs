/*
 * Reads and writes typed values in settings that are stored as strings. Readers take IParameters,
 * accept a null settings object, and return the given default when a value is missing or
 * unparsable. They parse with XmlConvert, so values use culture-independent XML Schema forms. Set
 * converts a supported value into the matching XmlConvert or Base64 string, and clears the entry
 * when the value is null. Lists are kept as one string whose items are joined by the record
 * separator, and AddToList keeps them in recency order with the newest item last.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace WelriVio.Utility
{
	public static class SettingsExtensions
	{
        /// <summary>
        /// An item containing this character would come back from GetList split into two items.
        /// </summary>
        private const char SplitterCharacter = (char)30; // ASCII record separator - unlikely to want to use....
	    public const string RemoteAssistanceEnabled = "IsRemoteAssistanceEnabled";
	    public const string LocationPermissionDenied = "IsLocationPermissionDenied";
	    public const string ScreenshotsEnabled = "IsScreenshotsEnabled";

		public static string Get(this IParameters settings, string name, string defaultValue)
	    {
	        // Only null falls back to the default; an empty string is returned as stored.
	        var value = settings?.Get(name);
	        if (value != null)
	        {
	            return value;
	        }
	        return defaultValue;
	    }

	    public static bool GetBoolean(this IParameters settings, string name, bool defaultValue)
		{
            var value = settings?.Get(name);
            if (value == null)
			{
				return defaultValue;
			}

			try
			{
				// XmlConvert accepts "true", "false", "1" and "0", with surrounding whitespace
				// allowed, so "True" or "yes" give the default.
				return XmlConvert.ToBoolean(value);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
		}

        public static TEnum GetEnum<TEnum>(this IParameters settings, string name, TEnum defaultValue) where TEnum : struct
        {
            // Matching ignores case and also accepts numeric text; e.g. "red" parses to Red, and
            // "5" parses even when no member has that value. A null setting makes TryParse fail,
            // which gives the default.
            if (!Enum.TryParse(settings?.Get(name), true, out TEnum value))
            {
                value = defaultValue;
            }
            return value;
        }

        public static int GetInt32(this IParameters settings, string name, int defaultValue)
        {
            var value = settings?.Get(name);
            if (value == null)
            {
                return defaultValue;
            }

            try
            {
                // Text that is out of range, such as "3000000000", and text that is not numeric
                // both return the default.
                return XmlConvert.ToInt32(value);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        public static long GetInt64(this IParameters settings, string name, long defaultValue)
        {
            var value = settings?.Get(name);
            if (value == null)
            {
                return defaultValue;
            }

            try
            {
                // Follows the same rules as GetInt32, but over the 64-bit range.
                return XmlConvert.ToInt64(value);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

	    /// <summary>
	    /// Returns null rather than an empty list when the setting is missing. A stored empty
	    /// string yields a list holding one empty item.
	    /// </summary>
	    public static List<string> GetList(this IParameters settings, string listName)
	    {
	        var rawItem = settings?.Get(listName);
	        if (rawItem == null)
	        {
	            return null;
	        }

	        var variables = rawItem.Split(SplitterCharacter);
	        return variables.ToList();
	    }

	    public static void AddToList(this ISettings settings, string listName, string value, int? maxNumber = null)
        {
            if (settings == null)
            {
                return;
            }

            var previous = settings.GetList(listName);
	        if (previous != null)
	        {
                if (previous.Contains(value))
                {
                    //Move the most recent variable to the top of the list
                    previous.Remove(value);
                }

                // Only one entry, the oldest at index 0, is removed per call, and the new value is
                // appended at the end. E.g. with maxNumber 3 and [a,b,c], adding d gives [b,c,d];
                // adding b gives [a,c,b] with no trimming.
                if (maxNumber.HasValue && maxNumber.Value > 0 && previous.Count >= maxNumber.Value)
                {
                    previous.RemoveAt(0);
                }
	        }
	        else
	        {
	            previous = new List<string>();
	        }
            previous.Add(value);

	        var strValue = string.Join(SplitterCharacter.ToString(), previous.ToArray());
	        settings.Set(listName, strValue);
		}

        public static void RemoveFromList(this ISettings settings, string listName, string value)
        {
            if (settings == null)
            {
                return;
            }

            var previous = settings.GetList(listName);
            if (previous == null)
            {
                return;
            }

            // List.Remove drops only the first match. AddToList removes an existing copy before
            // adding, so one copy per value is the normal case.
            if (previous.Contains(value))
            {
                previous.Remove(value);
            }

            var strValue = string.Join(SplitterCharacter.ToString(), previous.ToArray());
            settings.Set(listName, strValue);
        }

	    public static bool TryGetTimeSpan(this IParameters settings, string name, out TimeSpan timeSpan)
	    {
			// timeSpan is zero whenever false is returned.
			timeSpan = TimeSpan.Zero;
            var value = settings?.Get(name);
            if (value == null)
	        {
	            return false;
	        }

	        try
	        {
	            // Expects an XML duration such as "PT1M30S" for 90 seconds, not the "00:01:30"
	            // form.
	            timeSpan = XmlConvert.ToTimeSpan(value);
	            return true;
	        }
	        catch (FormatException)
	        {
	            return false;
	        }
	    }

		public static void Clear(this ISettings settings, string name)
		{
			if (settings != null)
			{
				settings.Set(name, null);
			}
		}

		public static void Set(this ISettings settings, string name, object value)
		{
			if (value == null)
			{
				Clear(settings, name);
				return;
			}

			string str;
			// TypeHelper maps the runtime type to its own TypeCode. Enums are stored through
			// ToString, which GetEnum can parse back.
			var code = TypeHelper.GetTypeCode(value.GetType());
			switch (code)
			{
				case TypeCode.String:
					str = (string)value;
					break;
				case TypeCode.Double:
					// XmlConvert writes culture-independent text, e.g. 1.5 as "1.5" and true as
					// "true", which matches what the Get helpers parse.
					str = XmlConvert.ToString((double)value);
					break;
				case TypeCode.Int32:
					str = XmlConvert.ToString((int)value);
					break;
				case TypeCode.DateTime:
					str = XmlConvert.ToString((DateTime)value);
					break;
				case TypeCode.Boolean:
					str = XmlConvert.ToString((bool)value);
					break;
				case TypeCode.TimeSpan:
					str = XmlConvert.ToString((TimeSpan)value);
					break;
				case TypeCode.ByteArray:
					str = Convert.ToBase64String((byte[])value);
					break;
                case TypeCode.Int64:
                    str = XmlConvert.ToString((Int64)value);
                    break;
                case TypeCode.Int16:
                    str = XmlConvert.ToString((Int16)value);
                    break;
                case TypeCode.Decimal:
                    str = XmlConvert.ToString((Decimal)value);
                    break;
                case TypeCode.Byte:
                    str = XmlConvert.ToString((Byte)value);
                    break;
                case TypeCode.Enumeration:
                    str = value.ToString();
                    break;
				default:
					// A value whose type code is not listed above throws instead of being stored.
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Settings value has an unsavable type '{0}'", value.GetType()));
			}

            // settings is checked for null only at this point, so the type check and its exception
            // still happen when settings is null.
            settings?.Set(name, str);
        }
	}
}
