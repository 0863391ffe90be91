using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using WelriVio.Localization;

namespace WelriVio.Database
{
	/// <summary>
	///   Helper class for conversion between database values and client values for enumerations.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1642:ConstructorSummaryDocumentationMustBeginWithStandardText", Justification = "Reviewed.")]
	public static class EnumerationHelper
	{
		/// <summary>
		/// Multi-valued server strings begin with this character and separate their entries with
		/// it, e.g. "^Red^Blue^".
		/// </summary>
		private const char EnumValueSeparator = '^';
		private static readonly char[] EnumValueSeparatorArray = new char[] { EnumValueSeparator };

		/// <summary>
		///   Returns maximum length among all server values in this enumeration.
		/// </summary>
		/// <param name="source">The current state of IMetaEnumeration type object</param>
		/// <returns>maximum length among all server values in this enumeration.</returns>
		public static int MaxServerValueLength(this IMetaEnumeration source)
		{
			// A null source or Values gives 0. Example: server values "A" and "BCD" give 3.
			return source == null || source.Values == null ? 0 : source.Values.Select(x => x.ServerValue.Length).Max();
		}

		/// <summary>
		///  Attempt to normalise the server value by matching (case-insensitive) to valid values in the enumeration.
		/// </summary>
		/// <remarks>
		///  Removes any invalid values from the string and returns the remaining valid ones.  If nothing is valid null is returned.
		/// </remarks>
		/// <param name="source">An instance of IMetaEnumeration.</param>
		/// <param name="serverValue">The value that needs to normalised.</param>
		/// <returns>The normalized server value.</returns>
		public static string NormaliseServerValue(this IMetaEnumeration source, string serverValue)
		{
			string result = null;

			if (source != null && source.Values != null && !string.IsNullOrEmpty(serverValue))
			{
				// Only a leading separator marks a multi-value; "Red^Blue" is handled as one
				// single value.
				if (serverValue[0] == EnumValueSeparator)
				{
					// multi-valued
					result = NormaliseMultiServerValue(source, serverValue);
				}
				else
				{
					// single-valued
					result = NormaliseSingleServerValue(source, serverValue);
				}
			}

			return result;
		}

		/// <summary>
		///  Attempt to normalise the server value by matching (case-insensitive) to valid values in the enumeration.
		/// </summary>
		/// <remarks>
		///  Removes any invalid entries from the string and returns the remaining valid ones.  If nothing is valid null is returned.
		/// </remarks>
		/// <param name="source">An instance of IMetaEnumeration.</param>
		/// <param name="serverValue">The multi value that needs to normalised.</param>
		/// <returns>The normalized server value.</returns>
		public static string NormaliseMultiServerValue(this IMetaEnumeration source, string serverValue)
		{
			string result = null;

			if (source != null && source.Values != null && !string.IsNullOrEmpty(serverValue))
			{
				// Split the multi-value into the value list.  Remove empty split results, these are invalid multi
				// value enumeration string segments.
				string[] serverValues = serverValue.Split(EnumValueSeparatorArray, StringSplitOptions.RemoveEmptyEntries);

				// Output order and casing follow the enumeration, not the input, and duplicates
				// collapse. Example: with values Red, Green and Blue, "^blue^^RED^x^" becomes
				// "^Red^Blue^".
				StringBuilder multiValues = new StringBuilder();
				multiValues.Append(EnumValueSeparator);

				// iterate over the valid values and include any that are in the given value list.
				foreach (IMetaEnumValue enumValue in source.Values)
				{
					if (serverValues.Contains(enumValue.ServerValue, StringComparer.OrdinalIgnoreCase))
					{
						multiValues.Append(enumValue.ServerValue);
						multiValues.Append(EnumValueSeparator);
					}
				}

				// Did we find any?  Well, did we?
				if (multiValues.Length > 1)
				{
					// A length of 1 means only the leading separator was written, so nothing
					// matched and the result stays null.
					result = multiValues.ToString();
				}
			}

			return result;
		}

		/// <summary>
		///  Attempt to normalise the server value by matching (case-insensitive) to valid values in the enumeration.
		/// </summary>
		/// <param name="source">An instance of IMetaEnumeration.</param>
		/// <param name="serverValue">The server value that needs to normalised.</param>
		/// <returns>The normalized server value.</returns>
		public static string NormaliseSingleServerValue(this IMetaEnumeration source, string serverValue)
		{
			string result = null;

			if (source != null && source.Values != null && !string.IsNullOrEmpty(serverValue))
			{
				foreach (IMetaEnumValue enumValue in source.Values)
                {
                    if (string.Equals(serverValue, enumValue.ServerValue, StringComparison.OrdinalIgnoreCase))
                    {
                        // Returns the enumeration's own casing, e.g. "red" becomes "Red"; the
                        // first match wins.
                        result = enumValue.ServerValue;
                        break;
                    }
                }
			}

			return result;
		}

		/// <summary>
		///  Given a local (client) value return the corresponding server value.
		/// </summary>
		/// <param name="source">An instance of IMetaEnumeration.</param>
		/// <param name="value">The local value.</param>
		/// <returns>The server value.</returns>
		public static string ServerValue(this IMetaEnumeration source, object value)
		{
			string result = null;

			if (source != null && source.Values != null && value != null)
			{
				// Only the exact enum type takes this branch. A value of another enum type, or any
				// other non-string, reaches the string branch as null and yields null.
				if (source.EnumType != null && value.GetType() == source.EnumType)
				{
					// Null when no value has an equal LocalValue.
					result = source.Values.Where(x => value.Equals(x.LocalValue)).Select(x => x.ServerValue).FirstOrDefault();
				}
				else
				{
					result = NormaliseServerValue(source, value as string);
				}
			}

			return result;
		}

		/// <summary>
		///  Given a server value return the corresponding local (client) value.
		/// </summary>
		/// <param name="source">An instance of IMetaEnumeration.</param>
		/// <param name="serverValue">The server value.</param>
		/// <returns>The local value.</returns>
		public static object LocalValue(this IMetaEnumeration source, string serverValue)
		{
			object result = null;

			if (source != null && source.Values != null && !string.IsNullOrEmpty(serverValue))
			{
				// Matches whole server values only, ignoring case, so a multi-value string maps to
				// nothing unless some entry equals it in full.
				result = source.Values.Where(x => serverValue.Equals(x.ServerValue, StringComparison.OrdinalIgnoreCase)).Select(x => x.LocalValue).FirstOrDefault();
			}

			return result;
		}
	}
}
