using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace WelriVio.Database
{
	/// <summary>
	///   An enumeration of enumeration values.
	/// </summary>
	public class MetaEnumeration : IMetaEnumeration
	{
		public static IMetaEnumeration Create(Type enumType, IEnumerable<IMetaEnumValue> values)
		{
			// Null for a non-enum type, an empty value list, or any null value.
			if (enumType == null || !enumType.GetTypeInfo().IsEnum ||
				values == null || !values.Any() || values.Any(x => x == null))
			{
				return null;
			}

			return new MetaEnumeration(enumType, values);
		}

		public static IMetaEnumeration Create(IMetaEnumeration localEnumeration, IMetaEnumeration serverEnumeration)
		{
			if (localEnumeration == null)
			{
				throw new ArgumentNullException("localEnumeration");
			}

			if (serverEnumeration == null)
			{
				throw new ArgumentNullException("serverEnumeration");
			}

			if (localEnumeration.EnumType == null)
			{
				throw new ArgumentException("localEnumeration must have an EnumType");
			}

			// New local numbers start one past the highest existing one. Example: local values 0,
			// 1 and 4 give 5, 6 and onward to unknown server values, in server order.
			int lastUnusedToIndex =
				localEnumeration.Values.Select(x => Convert.ToInt32(x.LocalValue, CultureInfo.InvariantCulture)).Max()
				+ 1;

			List<IMetaEnumValue> newEnumeration = new List<IMetaEnumValue>();

			// Iterate through the server values and if we don't know what it is then stick it on the end
			if (serverEnumeration.Values != null)
			{
				foreach (var serverValue in serverEnumeration.Values)
				{
					// Lookup ignores case; known server values are not added here but by the local
					// loop below.
					object localValue = EnumerationHelper.LocalValue(localEnumeration, serverValue.ServerValue);
					if (localValue == null)
					{
						// don't know this value, update the enum
						localValue = Enum.ToObject(localEnumeration.EnumType, lastUnusedToIndex);
						++lastUnusedToIndex;
						IMetaEnumValue newEnumValue = MetaEnumValue.Create(
							serverValue.ServerValue,
							serverValue.DisplayName,
							localValue,
							false);
						newEnumeration.Add(newEnumValue);
					}
				}
			}

			// Now we have to add in any local values that we didn't get from the server,
			// probably because they are being deprecated...
			foreach (var localValue in localEnumeration.Values)
			{
				// Exact, case-sensitive match on the server value.
				var serverValue = serverEnumeration.Values?.FirstOrDefault(x => x.ServerValue == localValue.ServerValue);
				if (serverValue == null)
				{
					// we don't have a server value, so this must be a deprecated local value
					// ClientOnly means that setting the display value will be disallowed
					IMetaEnumValue newEnumValue = MetaEnumValue.Create(
						localValue.ServerValue,
						localValue.DisplayName,	
						localValue.LocalValue,
						true);
					newEnumeration.Add(newEnumValue);
				}
				else
				{
					IMetaEnumValue newEnumValue = MetaEnumValue.Create(
						localValue.ServerValue,
						serverValue.DisplayName,
						localValue.LocalValue,
						false);
					newEnumeration.Add(newEnumValue);
				}
			}

			// Result order is unknown server values first, then every local value in local order.
			// If MetaEnumValue.Create rejected any entry, such as one with an empty server value,
			// the list holds a null and this returns null.
			return MetaEnumeration.Create(localEnumeration.EnumType, newEnumeration);
		}

		public string Name
		{
			get { return m_enumType.Name; }
		}

		public Type EnumType
		{
			get { return m_enumType; }
		}

		/// <summary>
		///   Implements <see cref="IMetaEnumeration.Values" />.
		/// </summary>
		public IEnumerable<IMetaEnumValue> Values { get; private set; }

		private Type m_enumType;

		protected MetaEnumeration(Type enumType, IEnumerable<IMetaEnumValue> values)
		{
			m_enumType = enumType;
			Values = values;
		}
	}
}
