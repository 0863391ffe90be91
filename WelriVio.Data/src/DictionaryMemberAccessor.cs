/*
 * Reads member values from a dictionary keyed by column name, returning false when the member's
 * column is absent.
 */
using System.Collections.Generic;
using WelriVio.Database;

namespace WelriVio.Data
{
	public sealed class DictionaryMemberAccessor : IMemberAccessor
	{
		private readonly IReadOnlyDictionary<string, object> _data;

		public DictionaryMemberAccessor(IReadOnlyDictionary<string, object> data)
		{
			_data = data;
		}
		
		public bool TryGetValue(IMetaDataMember member, out object value)
		{
			return _data.TryGetValue(member.ColumnName, out value);
		}
	}
}
