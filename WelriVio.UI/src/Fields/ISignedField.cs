/*
 * Exposes a read-only IsSigned flag for a field.
 */
namespace WelriVio.UI.Fields
{
    public interface ISignedField
    {
        bool IsSigned { get; }
    }
}
