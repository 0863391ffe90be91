using System;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Filters
{
    /// <summary>
    /// A named condition on list items that applies while it is enabled. A filter without a
    /// predicate is the "all" choice of its group.
    /// </summary>
    public class Filter<T> : ObservableBase, IFilter
    {
        private string _name;
        private bool _isEnabled;
        private string _enabledText;
        private Predicate<T> _predicate;

        public Filter(string name) : this(name, null)
        {
        }

        public Filter(string name, Predicate<T> predicate)
        {
            _name = name;
            _predicate = predicate;
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (SetProperty(ref _isEnabled, value))
                {
                    OnIsEnabledChanged();
                }
            }
        }

        /// <summary>
        /// The text shown for this filter while it is enabled; the name unless set.
        /// </summary>
        public string EnabledText
        {
            get => _enabledText ?? Name;
            set => SetProperty(ref _enabledText, value);
        }

        public Predicate<T> Predicate
        {
            get => _predicate;
            protected set
            {
                if (_predicate != value)
                {
                    _predicate = value;
                    OnPropertyChanged(nameof(Predicate));
                    OnPropertyChanged(nameof(IsAllFilter));
                }
            }
        }

        public virtual bool IsAllFilter => _predicate == null;

        /// <summary>
        /// Free data for the creator, e.g. the option the filter was made from.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Whether the item passes this filter; a disabled filter or one without a predicate
        /// passes everything.
        /// </summary>
        public virtual bool Match(T item)
        {
            return !IsEnabled || _predicate == null || _predicate(item);
        }

        protected virtual void OnIsEnabledChanged()
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
