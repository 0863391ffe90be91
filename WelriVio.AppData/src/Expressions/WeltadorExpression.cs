using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Base of the expression nodes that extend the standard tree, with factories for them and the
    /// two parsers that build trees: JsonLogic rules and the #{...} text expressions.
    /// </summary>
    public abstract class WeltadorExpression : Expression
    {
        public abstract WeltadorExpressionType WeltadorNodeType { get; }

        public override ExpressionType NodeType => ExpressionType.Extension;

        protected abstract Expression Accept(WeltadorExpressionVisitor visitor);

        protected override Expression Accept(ExpressionVisitor visitor)
        {
            if (visitor is WeltadorExpressionVisitor weltadorVisitor)
                return Accept(weltadorVisitor);

            return base.Accept(visitor);
        }

        /// <summary>
        /// Null gives an empty collection, and a read-only collection is kept as it is, so Update
        /// can compare by reference.
        /// </summary>
        protected static ReadOnlyCollection<T> ToReadOnly<T>(IEnumerable<T> items)
        {
            if (items == null)
                return new ReadOnlyCollection<T>(new T[0]);

            return items as ReadOnlyCollection<T> ?? new ReadOnlyCollection<T>(items.ToArray());
        }

        public static Expression VarAccess(string propertyPath) => new VarAccessExpression(propertyPath);

        public static Expression AttributeAccess(AttributePathInfo attribute) => new AttributeAccessExpression(attribute);

        public static ConstantExpression Value(object value) => Constant(new DynamicValue(value));

        public static MethodExpression Method(string methodName, params Expression[] arguments) => new MethodExpression(methodName, arguments);

        public static LikeExpression Like(Expression expression, Expression valueExpression) => new LikeExpression(expression, valueExpression);

        public static InExpression In(Expression expression, IEnumerable<Expression> inExpressions) => new InExpression(expression, ToReadOnly(inExpressions));

        public static ExistsExpression Exists(Expression expression) => new ExistsExpression(expression);

        public static FromExpression From(string entity, string alias) => new FromExpression(entity, alias);

        public static JoinExpression Join(CpiJoinType joinType, string entity, string alias, Expression on) => new JoinExpression(joinType, entity, alias, on);

        public static SortExpression Sort(Expression expression, ESortOrder sortOrder) => new SortExpression(expression, sortOrder);

        public static ResultColumnExpression ResultColumn(Expression resultColumn, string alias) => new ResultColumnExpression(resultColumn, alias);

        public static QueryExpression Query(FromExpression from, IEnumerable<JoinExpression> joins, Expression where, IEnumerable<SortExpression> sorts, bool distinct, IEnumerable<ResultColumnExpression> resultColumns)
            => new QueryExpression(from, joins, where, sorts, distinct, resultColumns);

        public static DbColumnSpecExpression DbColumnSpec(ISelectColumnSpec column) => new DbColumnSpecExpression(column);

        public static DbSelectSpecExpression DbSelectSpec(ISelectSpec select) => new DbSelectSpecExpression(select);

        /// <summary>
        /// Builds the tree of a JsonLogic rule. The result is a bool for conditions and the raw
        /// value (typed object) otherwise.
        /// </summary>
        public static Expression FromJsonLogic(JToken jsonLogic)
        {
            if (jsonLogic == null)
                throw new ArgumentNullException(nameof(jsonLogic));

            var expression = JsonLogicParser.Parse(jsonLogic);
            return expression.Type == typeof(DynamicValue)
                ? Property(expression, nameof(DynamicValue.Value))
                : expression;
        }

        /// <summary>
        /// Builds the tree of a text expression such as "Qty * Price" or
        /// "State == 'Open' ? 'Yes' : 'No'". A lone identifier gives a VarAccessExpression.
        /// </summary>
        public static Expression FromString(string expression)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression));

            return StringExpressionParser.Parse(expression);
        }
    }
}
