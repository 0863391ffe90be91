namespace WelriVio.Database
{
	/// <summary>
	///   An enumeration value.
	/// </summary>
	public class MetaEnumValue : IMetaEnumValue
	{
		/// <summary>
		/// MetaEnumeration.Create passes true only for local values that the server enumeration
		/// does not contain.
		/// </summary>
		public static IMetaEnumValue Create(string serverValue, string displayName, object localValue, bool clientOnly)
		{
			// Null for an empty server value or a null local value; the display name may be null
			// or empty.
			if (string.IsNullOrEmpty(serverValue) || localValue == null)
			{
				return null;
			}

			return new MetaEnumValue(serverValue, displayName, localValue, clientOnly);
		}

		/// <summary>
		///   Implements <see cref="IMetaEnumValue.ServerValue" />.
		/// </summary>
		public string ServerValue { get; private set; }

		/// <summary>
		///   Implements <see cref="IMetaEnumValue.DisplayName" />.
		/// </summary>
		public string DisplayName { get; private set; }

		/// <summary>
		///   Implements <see cref="IMetaEnumValue.LocalValue" />.
		/// </summary>
		public object LocalValue { get; private set; }

		/// <summary>
		///   Implements <see cref="IMetaEnumValue.ClientOnly" />.
		/// </summary>
		public bool ClientOnly { get; private set; }

		protected MetaEnumValue(string serverValue, string displayName, object localValue, bool clientOnly)
		{
			ServerValue = serverValue;
			DisplayName = displayName;
			LocalValue = localValue;
			ClientOnly = clientOnly;
		}
	}
}
