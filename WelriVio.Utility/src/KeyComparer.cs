/*
 * Exposes a shared ordinal, case-insensitive string comparer for keyed collections.
 */
namespace WelriVio.Utility
{
	public static class KeyComparer
	{
	    public static System.Collections.Generic.IEqualityComparer<string> CaseInsensitiveInvariant { get { return System.StringComparer.OrdinalIgnoreCase; } }
	}
}
