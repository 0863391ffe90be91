/*
 * Represents one comparison between a named attribute and a fixed value, usable in two ways.
 * ToExpression turns it into a LINQ binary expression, and Match tests it directly against one
 * in-memory record. Both look up the attribute name through AttributePathInfo, using the data
 * source's metadata, projection and entity. The two differ when the name does not resolve: the
 * expression falls back to a variable access, while Match returns false.
 */
using WelriVio.AppData.Expressions;
using WelriVio.Metadata;
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.AttributeExpressions
{

    /// <summary>
    /// An expression comparing an attribute value to another value.
    /// </summary>
    public sealed class AttributeCompareExpression : AttributeExpression
    {
        /// <inheritdoc />
        public override AttributeExpressionType Type => AttributeExpressionType.Compare;

        public string AttributeName { get; }
        public AttributeCompareOperator Comparison { get; }
        /// <summary>
        /// The compared value may be null; when an expression is built it is wrapped in a
        /// DynamicValue.
        /// </summary>
        public object Value { get; }

        internal AttributeCompareExpression(string attributeName, AttributeCompareOperator comparison, object value)
        {
            // Only the attribute name is required; a null Value is accepted and compared as null.
            AttributeName = attributeName ?? throw new ArgumentNullException(nameof(attributeName));
            Comparison = comparison;
            Value = value;
        }

        internal override Expression ToExpression(EntityDataSource dataSource)
        {
            var attrPath = AttributePathInfo.Get(dataSource.Metadata, dataSource.ProjectionName, dataSource.EntityName, AttributeName);
            // When the name is not an attribute of the entity, the left operand reads a variable
            // with that name instead.
            var left = attrPath != null ? WeltadorExpression.AttributeAccess(attrPath) : WeltadorExpression.VarAccess(AttributeName);
            // Value becomes a DynamicValue constant. MakeBinary needs an operator defined between
            // the left operand's type and DynamicValue for the chosen comparison, otherwise it
            // throws.
            var right = Expression.Constant(new DynamicValue(Value));

            ExpressionType expType;
            switch (Comparison)
            {
                case AttributeCompareOperator.Equals:
                    expType = ExpressionType.Equal;
                    break;
                case AttributeCompareOperator.NotEquals:
                    expType = ExpressionType.NotEqual;
                    break;
                case AttributeCompareOperator.GreaterThan:
                    expType = ExpressionType.GreaterThan;
                    break;
                case AttributeCompareOperator.GreaterThanOrEqual:
                    expType = ExpressionType.GreaterThanOrEqual;
                    break;
                case AttributeCompareOperator.LessThan:
                    expType = ExpressionType.LessThan;
                    break;
                case AttributeCompareOperator.LessThanOrEqual:
                    expType = ExpressionType.LessThanOrEqual;
                    break;
                default:
                    // Any enum value outside the six mapped operators throws here, before any
                    // expression is built.
                    throw new ArgumentOutOfRangeException();
            }
            
            return Expression.MakeBinary(expType, left, right);
        }

        internal override bool Match(EntityDataSource dataSource, EntityRecord record)
        {
            if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
            if (record == null) throw new ArgumentNullException(nameof(record));

            var attrPath = AttributePathInfo.Get(dataSource.Metadata, dataSource.ProjectionName, dataSource.EntityName, AttributeName);
            // If the attribute name cannot be resolved, the record never matches, whatever the
            // operator.
            if (attrPath != null)
            {
                var attrValue = record[attrPath];

                // Equality uses object.Equals on the boxed values, so no ordering is involved.
                // Values of different runtime types compare unequal: a boxed int 5 and a boxed
                // long 5 give false.
                if (Comparison == AttributeCompareOperator.Equals)
                {
                    return object.Equals(attrValue, Value);
                }

                if (Comparison == AttributeCompareOperator.NotEquals)
                {
                    return !object.Equals(attrValue, Value);
                }

                // Values that do not implement IComparable become null here, and
                // AttributeSort.Compare decides how those nulls order.
                var attrComparable = attrValue as IComparable;
                var value2Comparable = Value as IComparable;
                var compareResult = AttributeSort.Compare(attrComparable, value2Comparable);

                // Only the sign of compareResult is used. For an attribute of 3 and Value 5, a
                // negative result makes LessThan and LessThanOrEqual true and both greater-than
                // forms false.
                switch (Comparison)
                {
                    case AttributeCompareOperator.GreaterThan:
                        return compareResult > 0;
                    case AttributeCompareOperator.GreaterThanOrEqual:
                        return compareResult >= 0;
                    case AttributeCompareOperator.LessThan:
                        return compareResult < 0;
                    case AttributeCompareOperator.LessThanOrEqual:
                        return compareResult <= 0;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            return false;
        }

        public override string ToString()
        {
            // Produces text such as "Price GreaterThan 10", with the operator shown by its enum
            // member name.
            return $"{AttributeName} {Comparison} {Value}";
        }
    }
}
