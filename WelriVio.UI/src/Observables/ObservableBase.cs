/*
 * Supplies change notification through two channels: the ordinary PropertyChanged event, and a
 * list, made on first use, of WeakHandler entries that hold an instance handler's target only
 * weakly. SetProperty compares and stores the value, then OnPropertyChanged raises PropertyChanged
 * first and the weak handlers after. The weak list is guarded by locking on this object and is
 * pruned of collected targets on each raise and each remove.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace WelriVio.UI.Observables
{
    /// <summary>
    /// Base of the observable UI model: raises PropertyChanged, and WeakPropertyChanged for
    /// listeners that must not keep this object's subscribers alive.
    /// </summary>
    [DataContract]
    public abstract class ObservableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until the first weak subscription; read and written only under lock(this).
        /// </summary>
        private List<WeakHandler> _weakHandlers;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Like PropertyChanged, but the handler's target is only weakly referenced.
        /// </summary>
        public event PropertyChangedEventHandler WeakPropertyChanged
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                lock (this)
                {
                    (_weakHandlers ?? (_weakHandlers = new List<WeakHandler>())).Add(new WeakHandler(value));
                }
            }
            remove
            {
                lock (this)
                {
                    // RemoveAll drops every matching entry, so a handler added twice goes away in
                    // one remove; it also drops entries whose target was collected.
                    _weakHandlers?.RemoveAll(x => x.Matches(value) || !x.IsAlive);
                }
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var args = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, args);

            WeakHandler[] weakHandlers;
            lock (this)
            {
                if (_weakHandlers == null || _weakHandlers.Count == 0)
                {
                    return;
                }

                // Pruning here keeps dead entries from piling up when subscribers are collected
                // without unsubscribing.
                _weakHandlers.RemoveAll(x => !x.IsAlive);
                // The snapshot lets handlers run outside the lock, so a handler may subscribe or
                // unsubscribe without changing this loop.
                weakHandlers = _weakHandlers.ToArray();
            }

            foreach (var handler in weakHandlers)
            {
                handler.Invoke(this, args);
            }
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(ObservableUtils.GetPropertyName(propertyExpression));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        /// <returns>true when the value changed.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // This uses default equality, so for a reference type without an Equals override a
            // distinct but equal-looking object still counts as a change.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Stores the value and, when it changed, raises PropertyChanged and then calls onChanged with the old and new value.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, Action<T, T> onChanged, [CallerMemberName] string propertyName = null)
        {
            var oldValue = storage;
            if (!SetProperty(ref storage, value, propertyName))
            {
                return false;
            }

            // Runs after PropertyChanged listeners have seen the new value: storage 3 and value 5
            // give onChanged(3, 5); storage 5 and value 5 return false before this line.
            onChanged?.Invoke(oldValue, value);
            return true;
        }

        /// <summary>
        /// The path of the property from this, e.g. Path(() => Row.Quantity) gives "Row.Quantity".
        /// </summary>
        public static string Path<T>(Expression<Func<T>> propertyExpression)
        {
            return ObservableUtils.Path(propertyExpression);
        }

        private sealed class WeakHandler
        {
            private readonly WeakReference _target;
            private readonly PropertyChangedEventHandler _staticHandler;
            private readonly System.Reflection.MethodInfo _method;

            public WeakHandler(PropertyChangedEventHandler handler)
            {
                // A static method has no target, so its delegate is kept strongly; it keeps no
                // other object alive.
                if (handler.Target == null)
                {
                    _staticHandler = handler;
                }
                else
                {
                    _target = new WeakReference(handler.Target);
                }

                _method = handler.Method;
            }

            public bool IsAlive => _staticHandler != null || _target.IsAlive;

            public bool Matches(PropertyChangedEventHandler handler)
            {
                // Matches by method and by the identical target object; for static handlers both
                // targets are null, so the same static method matches.
                return handler != null && handler.Method == _method && ReferenceEquals(handler.Target, _target?.Target);
            }

            public void Invoke(object sender, PropertyChangedEventArgs args)
            {
                if (_staticHandler != null)
                {
                    _staticHandler(sender, args);
                    return;
                }

                // Reading Target once into a local keeps it alive across the check and the call;
                // the delegate is rebuilt from the stored MethodInfo on each raise.
                var target = _target.Target;
                if (target != null)
                {
                    ((PropertyChangedEventHandler)_method.CreateDelegate(typeof(PropertyChangedEventHandler), target))(sender, args);
                }
            }
        }
    }
}
