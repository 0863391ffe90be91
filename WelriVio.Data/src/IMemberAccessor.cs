/*
 * Looks up a value for a metadata member and reports whether one was found.
 */
using WelriVio.Database;

namespace WelriVio.Data
{
	public interface IMemberAccessor
	{
		bool TryGetValue(IMetaDataMember member, out object value);
	}
}
