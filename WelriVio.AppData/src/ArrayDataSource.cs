/*
 * Exposes the elements of one parent row's array property as an entity data source. Create looks
 * up the array in the parent's metadata and derives the element record type. It also builds the
 * key linking elements to that row, returning null when any lookup fails. ToQueryExpression
 * narrows the base query with one equality per key value plus the array's own filter. IsTheSameAs
 * treats two sources as equal when property name, array key and parent source all match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.AppData.Database.Expressions;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData
{
    public sealed class ArrayDataSource : EntityDataSource
    {
        /// <summary>
        /// Built only when the array metadata has a Filter; otherwise it stays null and adds
        /// nothing to the query.
        /// </summary>
        private JsonWhereExpression _arrayWhereExpression;

        public EntityDataSource ParentSource { get; }
        public ObjPrimaryKey ParentKey { get; }
        public ObjKey ArrayKey { get; }
        public string ArrayPropertyName { get; }

        private ArrayDataSource(IMetadata metadata, string projectionName, RecordType recordType, EntityDataSource parentSource, ObjPrimaryKey parentKey, string arrayPropertyName, ObjKey arrayKey, CpiArray array)
            : base(metadata, projectionName, recordType)
        {
            if(parentSource == null)
                throw new ArgumentNullException("parentSource");

            if(parentKey == null)
                throw new ArgumentNullException("parentKey");

            if(arrayPropertyName == null)
                throw new ArgumentNullException("arrayPropertyName");

            if(arrayKey == null)
                throw new ArgumentNullException("arrayKey");

            if(array == null)
                throw new ArgumentNullException("array");

            ParentSource = parentSource;
            ParentKey = parentKey;
            ArrayPropertyName = arrayPropertyName;
            ArrayKey = arrayKey;

            if(array.Filter != null)
            {
                _arrayWhereExpression = new JsonWhereExpression(this, array.Filter);
            }
        }

        internal static ArrayDataSource Create(EntityDataSource parentSource, RemoteRow row, string arrayPropertyName)
        {
            if(parentSource == null)
                throw new ArgumentNullException(nameof(parentSource));

            if(row == null)
                throw new ArgumentNullException(nameof(row));

            if(arrayPropertyName == null)
                throw new ArgumentNullException(nameof(arrayPropertyName));

            // The row must come from the parent's own table, because both the array key and the
            // parent key are built from it.
            if(row.TableName != parentSource.Table.TableName)
                throw new ArgumentException("row Table must be the same as parent datasource Table", nameof(row));

            CpiArray array = parentSource.Metadata.FindArray(parentSource.ProjectionName, parentSource.EntityName, arrayPropertyName);
            // An unknown array, record type, key or parent key yields null rather than an
            // exception, so callers must check the result.
            if(array == null)
                return null;

            IMetadata metad = parentSource.Metadata;

            RecordType recordType = metad.GetRecordType(parentSource.ProjectionName, array.Target);
            if(recordType == null)
                return null;

            // The key is created from the given row, tying this source to that single parent row.
            ObjKey objKey = metad.CreateObjKey(parentSource.ProjectionName, array, row);
            if(objKey == null)
                return null;

            ObjPrimaryKey parentKey = ObjPrimaryKey.FromPrimaryKey(metad.MetaModel, row);
            if(parentKey == null)
                return null;

            return new ArrayDataSource(metad, parentSource.ProjectionName, recordType, parentSource, parentKey, arrayPropertyName, objKey, array);
        }

        internal override QueryExpression ToQueryExpression(string fromAlias)
        {
            var queryExpression = base.ToQueryExpression(fromAlias);

            Expression where = queryExpression.Where;

            Expression arrayWhere = null;
            // Each key pair becomes attribute == value on the element entity, chained with
            // AndAlso. For pairs (A, 1) and (B, 2) the result is A == 1 AndAlso B == 2. An empty
            // key leaves arrayWhere null.
            foreach(var pair in ArrayKey.Values)
            {
                var item = Expression.Equal(WeltadorExpression.AttributeAccess(AttributePathInfo.Get(Metadata, ProjectionName, EntityName, pair.Item1.PropertyName)), WeltadorExpression.Value(pair.Item2));

                if(arrayWhere == null)
                    arrayWhere = item;
                else
                    arrayWhere = Expression.AndAlso(arrayWhere, item);
            }

            // The order is fixed: base filter first, then the key condition, then the array
            // filter. Each part is joined with AndAlso only when a condition already exists.
            if(arrayWhere != null)
            {
                if(where == null)
                    where = arrayWhere;
                else
                    where = Expression.AndAlso(where, arrayWhere);
            }

            if(_arrayWhereExpression?.Expression != null)
            {
                if(where == null)
                    where = _arrayWhereExpression.Expression;
                else
                    where = Expression.AndAlso(where, _arrayWhereExpression.Expression);
            }

            // Everything except the where clause is taken unchanged from the base query.
            return WeltadorExpression.Query(queryExpression.From, queryExpression.Joins, where, queryExpression.Sorts, queryExpression.Distinct, queryExpression.ResultColumns);
        }

        public override bool IsTheSameAs(EntityDataSource dataSource)
        {
            ArrayDataSource other = dataSource as ArrayDataSource;
            if(other == null)
                return false;

            if(other.ArrayPropertyName != ArrayPropertyName)
                return false;

            // Whatever Equals ObjKey defines decides whether the two keys match.
            if(!EqualityComparer<ObjKey>.Default.Equals(other.ArrayKey, ArrayKey))
                return false;

            // Delegates to the parent's own comparison, which recurses further when the parent is
            // itself an array source.
            return ParentSource.IsTheSameAs(other.ParentSource);
        }
    }
}
