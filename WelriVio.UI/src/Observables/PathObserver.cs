using System;
using System.ComponentModel;
using System.Reflection;

namespace WelriVio.UI.Observables
{
    /// <summary>
    /// Reads, watches and (TwoWay) writes the value at a dotted property path, e.g. "Row.Name",
    /// on Source. OneWay and TwoWay follow PropertyChanged on every object along the path and
    /// raise ValueChanged; OneTime only reads.
    /// </summary>
    public sealed class PathObserver : IDisposable
    {
        private readonly string[] _parts;
        private readonly BindMode _mode;
        private readonly INotifyPropertyChanged[] _watched;
        private object _source;
        private object _value;
        private bool _disposed;
        private bool _writing;

        public PathObserver(string path) : this(path, BindMode.OneWay)
        {
        }

        public PathObserver(string path, BindMode mode)
        {
            Path = path ?? string.Empty;
            _parts = Path.Length == 0 ? new string[0] : Path.Split('.');
            _mode = mode;
            _watched = new INotifyPropertyChanged[_parts.Length];
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public string Path { get; }

        public object Source
        {
            get => _source;
            set
            {
                if (ReferenceEquals(_source, value))
                {
                    return;
                }

                _source = value;
                Refresh();
            }
        }

        /// <summary>
        /// The value at the path, or null when any object along the path is null or lacks the
        /// property. Setting it (TwoWay only) writes the last property of the path.
        /// </summary>
        public object Value
        {
            // Read afresh each time, so objects that do not report their changes are still read
            // right.
            get => Read(_parts.Length);
            set
            {
                if (_mode != BindMode.TwoWay)
                {
                    throw new InvalidOperationException("Only a TwoWay observer can set the value at '" + Path + "'");
                }

                if (_parts.Length == 0)
                {
                    throw new InvalidOperationException("An empty path has no property to set");
                }

                // With nothing along the path there is no property to write, and the value is
                // dropped.
                var owner = Read(_parts.Length - 1);
                if (owner == null)
                {
                    return;
                }

                var property = GetProperty(owner, _parts[_parts.Length - 1]);
                if (property == null || !property.CanWrite)
                {
                    throw new InvalidOperationException("The value at '" + Path + "' cannot be set");
                }

                // The source's own notification of this write is not reported as a source change.
                _writing = true;
                try
                {
                    property.SetValue(owner, ConvertTo(value, property.PropertyType));
                }
                finally
                {
                    _writing = false;
                }

                Update(ValueChangedSource.Observer);
            }
        }

        /// <summary>
        /// Re-reads the path and re-attaches to the objects along it, raising ValueChanged if the
        /// value differs from the last one seen.
        /// </summary>
        public void Refresh()
        {
            if (_mode != BindMode.OneTime)
            {
                Update(ValueChangedSource.Source);
            }
        }

        public void Dispose()
        {
            _disposed = true;
            Detach(0);
            _source = null;
            _value = null;
            ValueChanged = null;
        }

        private void Update(ValueChangedSource source)
        {
            if (_disposed)
            {
                return;
            }

            // Objects are re-attached from the root, so a replaced intermediate object is watched
            // instead of the old one.
            Detach(0);
            object current = _source;
            for (int i = 0; i < _parts.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged notifier)
                {
                    _watched[i] = notifier;
                    notifier.PropertyChanged += Watched_PropertyChanged;
                }

                current = GetValue(current, _parts[i]);
            }

            var oldValue = _value;
            _value = current;
            if (!Equals(oldValue, current))
            {
                ValueChanged?.Invoke(this, new ValueChangedEventArgs(source, oldValue, current));
            }
        }

        private void Watched_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = Array.IndexOf(_watched, sender);
            if (index < 0 || _writing)
            {
                return;
            }

            // An empty or null name means that every property may have changed.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _parts[index])
            {
                Update(ValueChangedSource.Source);
            }
        }

        private void Detach(int from)
        {
            for (int i = from; i < _watched.Length; i++)
            {
                if (_watched[i] != null)
                {
                    _watched[i].PropertyChanged -= Watched_PropertyChanged;
                    _watched[i] = null;
                }
            }
        }

        private object Read(int count)
        {
            object current = _source;
            for (int i = 0; i < count && current != null; i++)
            {
                current = GetValue(current, _parts[i]);
            }

            return current;
        }

        private static object GetValue(object owner, string name)
        {
            var property = GetProperty(owner, name);
            return property == null || !property.CanRead || property.GetIndexParameters().Length > 0 ? null : property.GetValue(owner);
        }

        private static PropertyInfo GetProperty(object owner, string name)
        {
            var type = owner.GetType();
            try
            {
                return type.GetRuntimeProperty(name);
            }
            catch (AmbiguousMatchException)
            {
                // A property hidden with "new" is found once per class; the most derived wins.
                for (; type != null; type = type.GetTypeInfo().BaseType)
                {
                    var property = type.GetTypeInfo().GetDeclaredProperty(name);
                    if (property != null)
                    {
                        return property;
                    }
                }

                return null;
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo()))
            {
                return value;
            }

            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.GetTypeInfo().IsEnum)
            {
                return value is string text ? Enum.Parse(target, text) : Enum.ToObject(target, value);
            }

            return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
