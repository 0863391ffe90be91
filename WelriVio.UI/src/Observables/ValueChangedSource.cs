/*
 * Two origins of a value change: Source (zero) and Observer.
 */
namespace WelriVio.UI.Observables
{
    public enum ValueChangedSource
    {
        Source = 0,
        Observer,
    }
}
