using System;

namespace WelriVio.UI.Observables
{
    /// <summary>
    /// A value change, with the side of the binding it came from.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(ValueChangedSource source, object oldValue, object newValue)
        {
            Source = source;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public ValueChangedSource Source { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }
}
