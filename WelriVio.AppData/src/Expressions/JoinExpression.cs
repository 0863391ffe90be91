/*
 * Expression node for one join of a query: the join type, the entity, the alias and the ON
 * condition, where every reference part is required. It prints like SQL, is visited through
 * VisitJoinExpression, and Update rebuilds it only when one of its parts changed.
 */
using System;
using System.Linq.Expressions;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// A join of an entity under an alias, on a condition.
    /// </summary>
    public sealed class JoinExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType => WeltadorExpressionType.Join;

        public override Type Type => typeof(void);

        public CpiJoinType JoinType { get; }

        public string Entity { get; }

        public string Alias { get; }

        public Expression On { get; }

        internal JoinExpression(CpiJoinType joinType, string entity, string alias, Expression on)
        {
            JoinType = joinType;
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            On = on ?? throw new ArgumentNullException(nameof(on));
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor) => visitor.VisitJoinExpression(this);

        /// <summary>
        /// The join type prints as its enum member name upper-cased, followed by "JOIN", the
        /// entity, the alias and the ON condition.
        /// </summary>
        public override string ToString() => JoinType.ToString().ToUpperInvariant() + " JOIN " + Entity + " " + Alias + " ON " + On;

        public JoinExpression Update(CpiJoinType joinType, string entity, string alias, Expression on)
        {
            // The condition is compared by reference and the strings by value; when all parts
            // match, the same node is returned.
            if (joinType == JoinType && entity == Entity && alias == Alias && on == On)
                return this;

            return new JoinExpression(joinType, entity, alias, on);
        }
    }
}
