/*
 * Expression node for the FROM clause of a query. It holds an entity name and an optional alias,
 * has no value type (void), and is visited through VisitFromExpression.
 */
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// The FROM source of a query: an entity under an alias.
    /// </summary>
    public sealed class FromExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.From;

        public override Type Type => typeof(void);

        public string Entity { get; }

        public string Alias { get; }

        internal FromExpression(string entity, string alias)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            // The alias may be null; ToString then prints only "FROM" and the entity.
            Alias = alias;
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor) => visitor.VisitFromExpression(this);

        public override string ToString() => "FROM " + Entity + (Alias == null ? string.Empty : " " + Alias);
    }
}
