/*
 * Reads member values straight from a row object through the member itself, reporting success for
 * every member.
 */
using WelriVio.Database;

namespace WelriVio.Data
{
	public sealed class RowMemberAccessor : IMemberAccessor
	{
		private readonly IMetaTable _table;
		private readonly object _row;

		public RowMemberAccessor(IMetaTable table, object row)
		{
			_table = table;
			_row = row;
		}
		
		public bool TryGetValue(IMetaDataMember member, out object value)
		{
			value = member.GetValue(_row);
			return true;
		}
	}
}
