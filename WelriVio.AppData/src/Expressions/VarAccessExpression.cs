using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Represents access to some variable that is identified by its path.
    /// Name of a simple variable is considered a path with a single part.
    /// </summary>
    public sealed class VarAccessExpression : WeltadorExpression
    {
        public string PropertyPath { get; }

        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.VarAccess;

        /// <summary>
        /// Always DynamicValue, so typed operations over a variable go through conversion nodes.
        /// </summary>
        public override Type Type => typeof(DynamicValue);

        internal VarAccessExpression(string propertyPath)
        {
            // An empty path is accepted; only null is rejected.
            if (propertyPath == null)
                throw new ArgumentNullException(nameof(propertyPath));

            PropertyPath = propertyPath;
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor)
        {
            return visitor.VisitVarAccessExpression(this);
        }

        public override string ToString()
        {
            return PropertyPath;
        }
    }
}
