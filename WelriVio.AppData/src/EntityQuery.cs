using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.AppData.AttributeExpressions;
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.AppData
{
    /// <summary>
    /// A request for records of a data source: attribute filters and a key, sort order, the
    /// attributes to select and the page to read.
    /// </summary>
    public sealed class EntityQuery
    {
        private readonly List<AttributeFilter> _filters = new List<AttributeFilter>();
        private readonly List<AttributeSort> _sorts = new List<AttributeSort>();
        private ObjPrimaryKey _key;

        public EntityDataSource DataSource { get; }
        public string EntitySetName { get; set; }
        public string[] SelectAttributes { get; set; }
        public string[] Expand { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public IReadOnlyList<AttributeSort> Sorts => _sorts;

        public EntityQuery(EntityDataSource dataSource)
        {
            DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
        }

        public void AddSort(string attributeName, ESortOrder sortOrder) => _sorts.Add(new AttributeSort(attributeName, sortOrder));

        public void AddFilter(string attributeName, object value) => _filters.Add(new AttributeFilter(attributeName, value));

        /// <summary>
        /// Reads the one record with this key; earlier filters are dropped.
        /// </summary>
        public void SetFilter(ObjPrimaryKey key)
        {
            _filters.Clear();
            _key = key;
        }

        /// <summary>
        /// Reads the records whose attributes have these values; earlier filters and key are
        /// dropped.
        /// </summary>
        public void SetFilter(IReadOnlyDictionary<string, object> attributeValues)
        {
            _filters.Clear();
            _key = null;
            if (attributeValues != null)
                _filters.AddRange(attributeValues.Select(x => new AttributeFilter(x.Key, x.Value)));
        }

        /// <summary>
        /// The key and the filters ANDed together; null when there is neither.
        /// </summary>
        public AttributeExpression GetWhereExpression()
        {
            var result = _key == null ? null : AttributeExpression.FromObjPrimaryKey(_key);
            foreach (var filter in _filters)
            {
                var next = filter.ToAttributeExpression();
                result = result == null ? next : AttributeExpression.And(result, next);
            }

            return result;
        }

        /// <summary>
        /// The references that selected, sorted or expanded attributes ("Reference.Attribute")
        /// go through.
        /// </summary>
        public ICollection<string> GetRequiredExpands()
        {
            var expands = new HashSet<string>(Expand ?? Array.Empty<string>());
            var paths = (SelectAttributes ?? Array.Empty<string>()).Concat(_sorts.Select(x => x.AttributeName));
            foreach (var path in paths)
            {
                var dot = path?.IndexOf('.') ?? -1;
                if (dot > 0)
                    expands.Add(path.Substring(0, dot));
            }

            return expands;
        }

        public EntityQuery Clone()
        {
            var clone = new EntityQuery(DataSource)
            {
                EntitySetName = EntitySetName,
                SelectAttributes = SelectAttributes,
                Expand = Expand,
                Skip = Skip,
                Take = Take,
                _key = _key
            };
            clone._filters.AddRange(_filters);
            clone._sorts.AddRange(_sorts);
            return clone;
        }
    }
}
