/*
 * Exposes a string key that identifies a lookup item.
 */
namespace WelriVio.Framework.UI.Lookups
{
    public interface ILookupItemKey
    {
        string KeyForItem { get; }
    }
}
