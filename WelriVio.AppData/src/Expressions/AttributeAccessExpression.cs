/*
 * Represents reading one attribute path as a node in a query expression tree. It reports the
 * Column node kind and a DynamicValue result type, hands itself to the visitor's attribute-access
 * method, and prints as the path's own text.
 */
using WelriVio.Localization;
using WelriVio.Metadata;
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    public sealed class AttributeAccessExpression : WeltadorExpression
    {
        public AttributePathInfo Attribute { get; }

        public override WeltadorExpressionType WeltadorNodeType
        {
            get { return WeltadorExpressionType.Column; }
        }

        public override Type Type
        {
            get { return typeof(DynamicValue); }
        }
        /// <summary>
        /// Only code in this assembly can create the node, and a null path is refused so that
        /// ToString never dereferences null.
        /// </summary>
        internal AttributeAccessExpression(AttributePathInfo attribute)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            Attribute = attribute;
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor)
        {
            return visitor.VisitAttributeAccessExpression(this);
        }

        public override string ToString()
        {
            return Attribute.ToString();
        }
    }
}
