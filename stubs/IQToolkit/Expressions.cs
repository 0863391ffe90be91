// Stand-in for IQToolkit's FunctionExpression and DbExpressionReplacer: a named SQL function node, and replacing one node of a tree by another.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace IQToolkit.Data.Common
{
    public class FunctionExpression : Expression
    {
        private readonly Type _type;

        public FunctionExpression(Type type, string name, IEnumerable<Expression> arguments)
        {
            _type = type;
            Name = name;
            Arguments = new ReadOnlyCollection<Expression>((arguments ?? Enumerable.Empty<Expression>()).ToList());
        }

        public string Name { get; }
        public ReadOnlyCollection<Expression> Arguments { get; }
        public override ExpressionType NodeType => ExpressionType.Extension;
        public override Type Type => _type;

        /// <summary>
        /// Arguments are not visited in this stub, so DbExpressionReplacer never reaches a node
        /// inside them, unlike IQToolkit, whose visitor visits a function's arguments.
        /// </summary>
        protected override Expression VisitChildren(ExpressionVisitor visitor)
        {
            return this;
        }
    }

    public class DbExpressionReplacer : ExpressionVisitor
    {
        private readonly Expression _searchFor;
        private readonly Expression _replaceWith;

        private DbExpressionReplacer(Expression searchFor, Expression replaceWith)
        {
            _searchFor = searchFor;
            _replaceWith = replaceWith;
        }

        public static Expression Replace(Expression expression, Expression searchFor, Expression replaceWith)
        {
            return new DbExpressionReplacer(searchFor, replaceWith).Visit(expression);
        }

        public override Expression Visit(Expression node)
        {
            return node == _searchFor ? _replaceWith : base.Visit(node);
        }
    }
}
