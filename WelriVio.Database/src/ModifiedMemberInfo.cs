using System;
using WelriVio.Localization;

namespace WelriVio.Database
{
	/// <summary>
	///   Describes a property of a row type that is being updated.
	/// </summary>
	public class ModifiedMemberInfo
	{
		/// <summary>
		/// Gets the meta member for the property being modified.
		/// </summary>
		public IMetaDataMember Member { get; private set; }
		
		/// <summary>
		/// Gets the original value held by the row.
		/// </summary>
		public object OriginalValue { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifiedMemberInfo"/> class.
		/// </summary>
		/// <param name="member">Meta descriptor for corresponding column.</param>
		/// <param name="original">The original value of the property.</param>
		public ModifiedMemberInfo(IMetaDataMember member, object original)
		{
			// Only the member is required; a null original is kept as the original value.
			if (member == null)
			{
				throw new ArgumentNullException("member");
			}

			Member = member;
			OriginalValue = original;
		}
	}
}
