using Prism.Events;
using System;

namespace WelriVio.Services.Parameters
{
    /// <summary>
    /// Event published when an application parameter changes.
    /// </summary>
    public sealed class AppParameterChangedEvent : PubSubEvent<AppParameterChangedEventArgs>
    {
    }

    /// <summary>
    /// Event arguments when an application parameter changes.
    /// </summary>
    public sealed class AppParameterChangedEventArgs : EventArgs
    {
        /// <summary>
        /// HashSet of parameter names, or null for 'all' if it's not specified.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> _changedParameters;

        /// <summary>
        /// Creates a new AppParameterChangedEventArgs instance.
        /// </summary>
        public AppParameterChangedEventArgs(System.Collections.Generic.IEnumerable<string> changedParameters)
        {
            // Copied into a set. Null means every parameter changed, while an empty list means
            // none did.
            _changedParameters = changedParameters == null ? null : new System.Collections.Generic.HashSet<string>(changedParameters);
        }

        /// <summary>
        /// Returns whether the specified parameter name was changed.
        /// </summary>
        public bool HasChanged(String parameterName)
        { 
            // Example: args built from ["A"] report true for "A" and false for "B". Args built
            // from null report true for any name.
            return _changedParameters == null || _changedParameters.Contains(parameterName);
        }
    }
}
