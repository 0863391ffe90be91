using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Data
{
    /// <summary>
    /// Base class for model rows.
    /// </summary>
    public class RowBase : INotifyPropertyChanged, INotifyPropertyChanging, IFastMemberAccess
    {
        private long _rowId;

        /// <summary>
        /// The identity of the row, an auto-incremented primary key.
        /// </summary>
        [Column(Storage = "_rowId", PrimaryKey = true, AutoIncrement = true)]
        public long RowId
        {
            get { return _rowId; }
            // The setter goes through SetProperty, so an unchanged RowId raises no events. A
            // changed RowId raises PropertyChanging while the old value is still in place.
            protected set { SetProperty(ref _rowId, value); }
        }

        private String _objId;
        private String _objVersion;

        /// <summary>
        /// ObjId for database representation
        /// </summary>
        [Column( Storage = "_objId", MaxLength = 50 )]
        public String ObjId
        {
          get
          {
            return _objId;
          }

          set
          {
            SetProperty( ref _objId, value, "ObjId" );
          }
        }

        /// <summary>
        /// ObjVersion for database representation
        /// </summary>
        [Column( Storage = "_objVersion", MaxLength = 200 )]
        public String ObjVersion
        {
          get
          {
            return _objVersion;
          }

          set
          {
            SetProperty( ref _objVersion, value, "ObjVersion" );
          }
        }

        private string _handlerMethod;

        /// <summary>
        /// The server operation the next submit of this row invokes, e.g. "Complete__"; sent with
        /// the row's other changes.
        /// </summary>
        [Column(Storage = "_handlerMethod")]
        public string HandlerMethod
        {
            get { return _handlerMethod; }
            set { SetProperty(ref _handlerMethod, value); }
        }

        /// <summary>
        /// Holds values for columns that have no real property, keyed by the normalised name. Only
        /// SetCustomProperty writes to it.
        /// </summary>
        private readonly IDictionary<string, object> _values;

        /// <summary>
        /// Gets or sets the specified custom property. This allows custom columns to be accessed without reflection.
        /// </summary>
        /// <param name="name">
        /// The name of the property. Cannot be null.
        /// </param>
        /// <returns>
        /// The property value.
        /// </returns>
        public object this[string name]
        {
            get { return GetProperty(name); }
            set { SetProperty(name, value); }
        }

        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        public event EventHandler<PropertyChangingEventArgs> PropertyChanging;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initialises a new instance of the <see cref="RowBase"/> class.
        /// </summary>
        protected RowBase()
        {
            _values = new Dictionary<string, object>();
        }

        /// <summary>
        /// Checks whether a given value is different from the existing value, and if so changes it and raises
        /// the appropriate <c>PropertyChanging</c> and <c>PropertyChanged</c> events.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the values.
        /// </typeparam>
        /// <param name="field">
        /// A reference to the existing value. Cannot be null.
        /// </param>
        /// <param name="value">
        /// The new value. Can be null if the type <typeparamref name="T"/> supports it.
        /// </param>
        /// <param name="name">
        /// The property name. Defaults to calling method name.
        /// </param>
        /// <returns>
        /// <b>true</b> if the value has changed, <b>false</b> if it is identical.
        /// </returns>
        protected bool SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // Uses the default equality comparer for T, so a value equal to the current one
            // returns false and raises no events.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            // PropertyChanging must run before the assignment so that listeners can still read the
            // old value. PropertyChanged runs only after the field holds the new value.
            SendPropertyChanging(name);
            field = value;
            SendPropertyChanged(name);
            return true;
        }

        /// <summary>
        /// Gets the value of a custom member (column) of the table row.
        /// </summary>
        /// <param name="name">
        /// The name of the property. Cannot be null.
        /// </param>
        /// <returns>
        /// The property value.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is null or empty.
        /// </exception>
        protected object GetProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            object value;

            // This tries to resolve for real columns first.
            PropertyInfo prop = TypeHelper.GetPropertyInfoForGet(GetType(), name);
            // A real property takes precedence over a custom value of the same name. Only names
            // with no property reach the custom store.
            if (prop != null)
            {
                value = prop.GetValue(this);
            }
            else
            {
                value = GetCustomProperty(name);
            }

            return value;
        }

        /// <summary>
        /// Sets the value of a custom member (column) of the table row.
        /// </summary>
        /// <param name="name">
        /// The name of the property. Cannot be null.
        /// </param>
        /// <param name="value">
        /// The new value.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is null or empty.
        /// </exception>
        protected void SetProperty(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // This tries to resolve for real columns first.
            PropertyInfo prop = TypeHelper.GetPropertyInfoForSet(GetType(), name);
            if (prop != null)
            {
                prop.SetValue(this, value);
            }
            else
            {
                SetCustomProperty(name, value);
            }
        }

        public object GetMemberValue(IMetaDataMember member)
        {
            // Reads prefer the backing field over the property getter. SetMemberValue uses the
            // opposite order.
            if (member.Storage != null)
            {
                return member.Storage.GetValue(this);
            }
            else if (member.Property != null)
            {
                return member.Property.GetValue(this, null);
            }
            else
            {
                return GetCustomProperty(member.PropertyName);
            }
        }

        /// <summary>
        /// Gets the value of a custom member (column) of the table row.
        /// </summary>
        /// <param name="name">
        /// The name of the property. Cannot be null.
        /// </param>
        /// <returns>
        /// The property value.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is null or empty.
        /// </exception>
        protected object GetCustomProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            object value;
            Type rowType = GetType();

            ISystemData system = SystemData.Instance;
            // Without a SystemData instance the name is used exactly as given, and no default is
            // applied.
            string normalisedName = (system == null) ? name : system.NormalisePropertyName(rowType, name);
            // The default is used only when the key is absent. A stored null counts as present and
            // is returned as null. With no system and no entry, the result is null.
            if (!_values.TryGetValue(normalisedName, out value) && (system != null))
            {
                value = system.GetDefaultValue(rowType, normalisedName);
            }

            return value;
        }

        public void SetMemberValue(IMetaDataMember member, object value)
        {
            // Writes prefer the property setter, so a change made this way raises the change
            // events. Writing straight to Storage would not raise them.
            if (member.Property != null)
            {
                member.Property.SetValue(this, value, null);
            }
            else if (member.Storage != null)
            {
                member.Storage.SetValue(this, value);
            }
            else
            {
                SetCustomProperty(member.PropertyName, value);
            }
        }

        /// <summary>
        /// Sets the value of a custom member (column) of the table row.
        /// </summary>
        /// <param name="name">
        /// The name of the property. Cannot be null.
        /// </param>
        /// <param name="value">
        /// The new value.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is null or empty.
        /// </exception>
        protected void SetCustomProperty(string name, object value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            object oldValue;
            ISystemData system = SystemData.Instance;
            Type rowType = GetType();
            string normalisedName = (system == null) ? name : system.NormalisePropertyName(rowType, name);
            // The validated value is both stored and compared, so a value that validation changes
            // is judged by its validated form.
            object checkedValue = (system == null) ? value : system.ValidateCustomValue(rowType, normalisedName, value);
            // The first write to a name always raises events, even when the value equals the
            // default, because the key is absent.
            if (!_values.TryGetValue(normalisedName, out oldValue) || !object.Equals(oldValue, checkedValue))
            {
                // Events carry the normalised name, not the name the caller passed.
                SendPropertyChanging(normalisedName);
                _values[normalisedName] = checkedValue;
                SendPropertyChanged(normalisedName);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanging"/> event.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that is changing.
        /// </param>
        protected void SendPropertyChanging(string propertyName)
        {
            // With no subscribers, nothing is raised.
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that has changed.
        /// </param>
        protected void SendPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
