namespace WelriVio.UI.Filters
{
    /// <summary>
    /// One choice of a <see cref="GeneratedFilterGroup{T}"/>: either a value the items have, or
    /// the group's "all" choice. Enabling it selects it in its group, whose predicate does the
    /// matching.
    /// </summary>
    public class GeneratedFilter<T> : Filter<T>
    {
        private readonly GeneratedFilterGroup<T> _owner;
        private readonly bool _isAllFilter;

        public GeneratedFilter(GeneratedFilterGroup<T> owner, string name) : base(name)
        {
            _owner = owner;
            _isAllFilter = true;
        }

        public GeneratedFilter(GeneratedFilterGroup<T> owner, string name, object value) : base(name)
        {
            _owner = owner;
            Value = value;
        }

        public object Value { get; }

        public override bool IsAllFilter => _isAllFilter;

        protected override void OnIsEnabledChanged()
        {
            base.OnIsEnabledChanged();
            _owner?.FilterIsEnabledChanged(this);
        }
    }
}
