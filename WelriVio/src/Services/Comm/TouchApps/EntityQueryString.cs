/*
 * Turns an EntityQuery into OData-style query options (expand, filter, orderby, select, skip and
 * top) written into a caller's dictionary. Build creates a short-lived instance that holds the
 * query. GetQueryString then calls one helper per option and adds an entry only when that helper
 * produced text, except orderby, skip and top, which are always set. Filters come from the query's
 * attribute expression tree, walked recursively into eq/ne/gt/ge/lt/le comparisons, contains()
 * matches and parenthesised and/or groups, plus equality on the key values for array sources. Each
 * eq/ne/gt/ge/lt/le comparison goes through OutputCompare, which uses the attribute's metadata
 * data type to pick the literal format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using WelriVio.AppData;
using WelriVio.AppData.AttributeExpressions;
using WelriVio.Database;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;


namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// Holds one query for the length of a single Build call; the constructor is private, so Build
    /// is the only way in.
    /// </summary>
    internal sealed class EntityQueryString
    {
        /// <summary>
        /// Page size used for top when the query sets no Take.
        /// </summary>
        private const int DefaultTakeCount = 50;

        private readonly EntityQuery _query;

        #region API

        public static void Build(EntityQuery query, Dictionary<string, string> into)
        {
            var eqs = new EntityQueryString(query);
            eqs.GetQueryString(into);
        }

        private EntityQueryString(EntityQuery query)
        {
            _query = query;
        }

        #endregion API

        private void GetQueryString(Dictionary<string, string> into)
        {
            // Array sources get their key filter from the resource URL path instead, so only the
            // where filter is written for them.
            bool isArray = _query.DataSource is ArrayDataSource;

            var expand = GetExpands();
            if (!string.IsNullOrEmpty(expand))
                into["expand"] = expand;

            var filter = isArray ? GetWhereExpression() : GetFilter();
            if (!string.IsNullOrEmpty(filter))
                into["filter"] = filter;

            // orderby is written even when empty, for example when there are no sorts and no
            // server primary key members.
            into["orderby"] = GetOrderBy();

            var select = GetSelect();
            if (!string.IsNullOrEmpty(select))
                into["select"] = select;

            // Example: with Skip and Take both null this writes skip=0 and top=50.
            into["skip"] = _query.Skip.GetValueOrDefault(0).ToString();
            into["top"] = _query.Take.GetValueOrDefault(DefaultTakeCount).ToString();
        }

        /// <summary>
        /// Joins the query's required expands into a comma list of server reference names. It keeps
        /// only those that resolve to a reference whose target entity has the Remote sync policy,
        /// so the result can be an empty string, which GetQueryString then skips.
        /// </summary>
        private string GetExpands()
        {
            var exps = _query.GetRequiredExpands();
            if (exps.Count == 0)
                return null;

            var expand = new StringBuilder();

            if (exps.Count > 0)
            {
                foreach (var exp in exps)
                {
                    var reference = _query.DataSource.Metadata.FindReference(_query.DataSource.ProjectionName, _query.DataSource.EntityName, exp);
                    if (reference != null && _query.DataSource.Metadata.GetEntitySyncPolicy(reference.Target) == EntitySyncPolicy.Remote)
                    {
                        if (expand.Length > 0)
                            expand.Append(",");

                        expand.Append(RemoteNaming.ToServerEntityReferenceName(exp));
                    }
                }
            }

            return expand.ToString();
        }

        /// <summary>
        /// Combines the array key filter and the where expression: one part is returned as is, two
        /// become "(key) and (where)", and none gives null.
        /// </summary>
        private string GetFilter()
        {
            var andEq = new List<string>();

            string arrayFilter = GetArrayFilter();
            if (arrayFilter != null)
                andEq.Add(arrayFilter);

            string whereFilter = GetWhereExpression();
            if (whereFilter != null)
                andEq.Add(whereFilter);

            if (andEq.Count == 0)
                return null;

            if (andEq.Count == 1)
                return andEq[0];

            return "(" + string.Join(") and (", andEq) + ")";
        }

        /// <summary>
        /// Writes "column op literal" using the server column name, and the attribute's CpiDataType
        /// picks the literal format. A null value always becomes the literal null, whatever the
        /// type, as in "Col eq null". The attribute must resolve through AttributePathInfo.Get,
        /// because info.Attribute is read before the null check.
        /// </summary>
        private void OutputCompare(StringBuilder sb, string attributeName, string op, object value)
        {
            AttributePathInfo info = AttributePathInfo.Get(_query.DataSource.Metadata, _query.DataSource.ProjectionName,
                _query.DataSource.EntityName, attributeName);
            CpiAttribute attr = info.Attribute.CpiAttribute;

            sb.Append(RemoteNaming.ToServerColumnName(attributeName));
            sb.Append(' ');
            sb.Append(op);
            sb.Append(' ');

            if (value == null)
            {
                sb.Append("null");
                return;
            }

            switch (attr.Datatype)
            {
                case CpiDataType.String:
                    sb.Append("'");
                    // Single quotes are doubled inside string literals, so O'Brien becomes
                    // 'O''Brien'.
                    sb.Append(value.ToString().Replace("'", "''"));
                    sb.Append("'");
                    break;

                case CpiDataType.Boolean:
                    // bool.ToString gives True or False; lowering it yields true or false.
                    sb.Append(value.ToString().ToLower());
                    break;

                case CpiDataType.Enumeration:
                    // Enumerations are written as prefix.projection.subtype'value', for example
                    // WeltadorApp.P.Status'Open'.
                    sb.Append(WeltadorAppPrefix);
                    sb.Append(".");
                    sb.Append(_query.DataSource.ProjectionName);
                    sb.Append(".");
                    sb.Append(attr.Subtype);
                    sb.Append("'");
                    sb.Append(value);
                    sb.Append("'");
                    break;

                case CpiDataType.DateTime:
                    // The value must be a boxed DateTime or the cast throws. Its clock fields are
                    // written as they are, followed by a literal Z; no time zone conversion
                    // happens here.
                    var date = (DateTime) value;
                    sb.Append(date.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                    break;

                default:
                    // Numbers and other types use the invariant culture, so 1.5 is written as 1.5
                    // and not 1,5.
                    sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }

        private const string WeltadorAppPrefix = "WeltadorApp";

        /// <summary>
        /// Builds one eq comparison per array key value and joins them with "and"; for example, two
        /// keys give "A eq 1 and B eq 'x'". Returns null for non-array sources.
        /// </summary>
        private string GetArrayFilter()
        {
            var arrayDataSource = _query.DataSource as ArrayDataSource;
            if (arrayDataSource == null)
                return null;

            StringBuilder filter = new StringBuilder();
            foreach (Tuple<IMetaDataMember, object> keyValue in arrayDataSource.ArrayKey.Values)
            {
                if (filter.Length > 0)
                    filter.Append(" and ");

                var attribute = arrayDataSource.Metadata.FindEntity(arrayDataSource.ProjectionName, arrayDataSource.EntityName).Attributes.FirstOrDefault(x => x.Key.Equals(keyValue.Item1.PropertyName));
                OutputCompare(filter, keyValue.Item1.PropertyName, "eq", keyValue.Item2);
            }

            return filter.ToString();
        }

        private string GetWhereExpression()
        {
            AttributeExpression exp = _query.GetWhereExpression();
            if (exp == null)
                return null;

            return GetExpressionFilter(exp);
        }

        /// <summary>
        /// Dispatches on the node type; any other type throws ArgumentOutOfRangeException, as does
        /// an unknown comparison operator in GetCompareExpressionFilter.
        /// </summary>
        private string GetExpressionFilter(AttributeExpression exp)
        {
            switch (exp.Type)
            {
                case AttributeExpressionType.Compare:
                    return GetCompareExpressionFilter((AttributeCompareExpression)exp);

                case AttributeExpressionType.Logic:
                    return GetLogicExpressionFilter((AttributeLogicalExpression)exp);

                case AttributeExpressionType.Like:
                    return GetLikeExpressionFilter((AttributeLikeExpression)exp);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string GetCompareExpressionFilter(AttributeCompareExpression exp)
        {
            string compareStringOperator;
            switch (exp.Comparison)
            {
                case AttributeCompareOperator.Equal:
                    compareStringOperator = "eq";
                    break;

                case AttributeCompareOperator.NotEqual:
                    compareStringOperator = "ne";
                    break;

                case AttributeCompareOperator.Greater:
                    compareStringOperator = "gt";
                    break;

                case AttributeCompareOperator.GreaterOrEqual:
                    compareStringOperator = "ge";
                    break;

                case AttributeCompareOperator.Less:
                    compareStringOperator = "lt";
                    break;

                case AttributeCompareOperator.LessOrEqual:
                    compareStringOperator = "le";
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            StringBuilder sb = new StringBuilder();
            OutputCompare(sb, exp.AttributeName, compareStringOperator, exp.Value);
            return sb.ToString();
        }

        /// <summary>
        /// Both sides are built first. A side that yields null, such as an unresolvable like, drops
        /// out and the other side stands alone. Only Or maps to "or"; every other operator is
        /// written as "and".
        /// </summary>
        private string GetLogicExpressionFilter(AttributeLogicalExpression exp)
        {
            string left = GetExpressionFilter(exp.Left);
            string right = GetExpressionFilter(exp.Right);

            if (left == null)
                return right;

            if (right == null)
                return left;

            string logicOperator = exp.Operator == AttributeLogicalOperator.Or ? "or" : "and";

            return "(" + left + ") " + logicOperator + " (" + right + ")";
        }

        /// <summary>
        /// For string columns it emits a case-insensitive contains() on the attribute name, with
        /// quotes doubled and any % kept in the text. Other columns have leading and trailing %
        /// stripped and are compared with eq on the converted value. If the attribute doesn't
        /// resolve, or the conversion throws, it returns null and the term is left out.
        /// </summary>
        private string GetLikeExpressionFilter(AttributeLikeExpression exp)
        {
            AttributePathInfo info = AttributePathInfo.Get(_query.DataSource.Metadata, _query.DataSource.ProjectionName,
                _query.DataSource.EntityName, exp.AttributeName);
            if (info == null)
                return null;

            var sb = new StringBuilder();

            if (info.Member.ColumnType == typeof (string))
            {
                string unified = exp.Value.Replace("'", "''");
                var propertyString = "(contains(tolower(" + exp.AttributeName + "), tolower('" + unified + "')))";
                sb.Append(propertyString);
            }
            else
            {
                try
                {
                    // Example: '%42%' is trimmed to '42', which ConvertValue turns into the
                    // column's type before the eq comparison.
                    object value = info.Member.ConvertValue(exp.Value.Trim('%'));
                    OutputCompare(sb, exp.AttributeName, "eq", value);
                }
                catch
                {
                    return null;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Without explicit sorts it orders by the table's server primary key members in table
        /// order, for example "OrderNo,LineNo". With sorts it writes them in the query's order, for
        /// example "Name desc,Id".
        /// </summary>
        private string GetOrderBy()
        {
            StringBuilder orderBy = new StringBuilder();
            if (_query.Sorts.Count == 0)
            {
                foreach (var member in _query.DataSource.Table.DataMembers)
                {
                    if (member.ServerPrimaryKey)
                    {
                        if (orderBy.Length > 0)
                            orderBy.Append(",");

                        orderBy.Append(member.PropertyName);
                    }
                }
                return orderBy.ToString();
            }

            foreach (AttributeSort sort in _query.Sorts)
            {
                if (orderBy.Length > 0)
                    orderBy.Append(",");

                orderBy.Append(sort.AttributeName);
                if (sort.SortOrder == ESortOrder.Desc)
                    orderBy.Append(" desc");
            }

            return orderBy.ToString();
        }

        #region 

        /// <summary>
        /// Creates the select string from the attributes in the query
        /// that are data members of the table
        /// </summary>
        private string GetSelect()
        {
            if (_query.SelectAttributes == null || !_query.SelectAttributes.Any())
                return null;

            HashSet<string> attributes = new HashSet<string>(_query.SelectAttributes);

            var select = new StringBuilder();

            // The output follows the table's member order, not the order of SelectAttributes.
            // Requested names that aren't table members are dropped, and ObjKey is never selected,
            // so the result can be empty.
            foreach (var column in _query.DataSource.Table.DataMembers)
            {
                if (column.PropertyName == "ObjKey") continue;
                if (attributes.Contains(column.PropertyName))
                {
                    if (select.Length > 0)
                        select.Append(",");

                    select.Append(column.PropertyName);
                }
            }
            return select.ToString();
        }

        #endregion
    }
}
