using System;
using WelriVio.AppData.AttributeExpressions;

namespace WelriVio.AppData
{
    /// <summary>
    /// A filter on a single attribute of an entity.
    /// The filter selects all entities where the attribute value equals the Value.
    /// </summary>
    public struct AttributeFilter
    {
        public string AttributeName { get; }
        public object Value { get; }

        /// <summary>
        /// A null value is passed on as it stands into the equality comparison.
        /// </summary>
        public AttributeFilter(string attributeName, object value)
        {
            AttributeName = attributeName;
            Value = value;
        }

        internal AttributeExpression ToAttributeExpression()
        {
            return AttributeExpression.Compare(AttributeName, AttributeCompareOperator.Equals, Value);
        }
    }
}
