using System;
using System.Collections.Generic;
using WelriVio.AppData;
using WelriVio.AppData.Expressions;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// This class provides a data store that enables tree structures to store it state in memory.
    ///
    /// It also extends the expression framework in Uma to enable bindings to these view states.
    /// </summary>
    public class ViewState : IExpressionValueProvider
    {
        public const string ViewStatePrefix = "viewstate.";
        public Dictionary<string, object> Vars { get; } = new Dictionary<string, object>();

        public bool TryCallMethod(string methodName, object[] args, out object result)
        {
            result = null;
            // No methods are exposed to expressions.
            return false;
        }

        public bool TryGetValue(string propertyName, out object value)
        {
            // Names are normalized with the prefix, so "a" and "viewstate.a" are the same key.
            if (!propertyName.StartsWith(ViewStatePrefix))
                propertyName = ViewStatePrefix + propertyName;

            return Vars.TryGetValue(propertyName, out value);
        }

        public bool Assign(string name, object value) // bool because IExpressionValueProvider requires it to be so
        {
            if (!name.StartsWith(ViewStatePrefix))
                name = ViewStatePrefix + name;

            if (Vars.ContainsKey(name))
            {
                // Values are compared as object references. An equal value that was boxed
                // separately still counts as a change and raises the event.
                if (Vars[name] != value)
                {
                    Vars[name] = value;
                    ViewStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                Vars.Add(name, value);

                ViewStateChanged?.Invoke(this, EventArgs.Empty);
            }

            // Always reports that the assignment succeeded.
            return true;
        }

        public event EventHandler ViewStateChanged;
    }
}
