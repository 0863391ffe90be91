/*
 * Binding modes: OneWay (the zero default), TwoWay or OneTime.
 */
namespace WelriVio.UI.Observables
{
    public enum BindMode
    {
        OneWay = 0,
        TwoWay,
        OneTime,
    }
}
