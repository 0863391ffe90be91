/*
 * Label and value pairs in an untyped form and a generic form. In the generic form, out T allows
 * covariant use.
 */
namespace WelriVio.UI.Observables
{
    public interface ISelectableItem
    {
        string Label { get; }

        object Value { get; }
    }

    public interface ISelectableItem<out T>
    {
        string Label { get; }

        T Value { get; }
    }
}
