/*
 * Expression-tree leaf that wraps a finished database select, so the select can sit inside a
 * larger expression as a DynamicValue operand; visitors reach it through
 * VisitDbSelectSpecExpression.
 */
using System;
using System.Linq.Expressions;
using WelriVio.Database;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// A nested query already turned into a database select.
    /// </summary>
    public sealed class DbSelectSpecExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.DbSelectSpec;

        public override Type Type => typeof(DynamicValue);

        public ISelectSpec Select { get; }

        internal DbSelectSpecExpression(ISelectSpec select)
        {
            Select = select ?? throw new ArgumentNullException(nameof(select));
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor) => visitor.VisitDbSelectSpecExpression(this);

        /// <summary>
        /// The select itself is not printed; the text only marks where it stands.
        /// </summary>
        public override string ToString() => "(SELECT ...)";
    }
}
