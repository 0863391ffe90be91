/*
 * Holds the method-call node of the expression tree and the visitor that makes it executable.
 * MethodCallReplacer turns each MethodExpression into a static call to CallMethod, passing the
 * value provider parameter, the method name and the visited arguments as a DynamicValue array. At
 * run time CallMethod hands the unwrapped values to the provider and wraps its answer.
 * ExpressionRunner applies this rewrite last, after variable reads have become provider lookups.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace WelriVio.AppData.Expressions
{
    internal sealed class MethodCallReplacer : WeltadorExpressionVisitor
    {
        /// <summary>
        /// The method is found by name among the declared methods, so adding another overload named
        /// CallMethod would make this lookup ambiguous.
        /// </summary>
        private static readonly MethodInfo CallMethodMethod = typeof(MethodCallReplacer).GetTypeInfo().GetDeclaredMethod(nameof(CallMethod));

        private readonly ParameterExpression _methodRunnerParam;

        public static Expression Rewrite(Expression expression, ParameterExpression valueProviderParam)
        {
            return new MethodCallReplacer(valueProviderParam).Visit(expression);
        }

        private MethodCallReplacer(ParameterExpression methodRunnerParam)
        {
            _methodRunnerParam = methodRunnerParam;
        }

        protected internal override Expression VisitMethod(MethodExpression exp)
        {
            // Expression.NewArrayInit requires each visited argument to be assignable to
            // DynamicValue; otherwise building the array throws.
            Expression argsArrayExpr = Expression.NewArrayInit(typeof(DynamicValue), this.Visit(exp.Arguments));

            return Expression.Call(CallMethodMethod, _methodRunnerParam, Expression.Constant(exp.MethodName), argsArrayExpr);
        }

        private static DynamicValue CallMethod(IExpressionValueProvider methodRunner, string methodName, DynamicValue[] args)
        {
            object result;
            // A null provider and a false TryCallMethod both end in the exception below, which
            // RunCheck catches and turns into false.
            if (methodRunner != null && methodRunner.TryCallMethod(methodName, args.Select(x => x.Value).ToArray(), out result))
            {
                return new DynamicValue(result);
            }

            throw new ExpressionException($"Method call '{methodName}' is not supported here");
        }

        protected override Expression VisitUnary(UnaryExpression node)
        {
            Expression operand = this.Visit(node.Operand);

            // A Convert whose rewritten operand already has the target type, and which uses no
            // custom conversion method, would convert a value to its own type, so it is dropped.
            if (node.NodeType == ExpressionType.Convert && node.Type == operand.Type && node.Method == null)
            {
                return operand;
            }

            return node.Update(operand);
        }
    }

    public sealed class MethodExpression : WeltadorExpression
    {
        public override WeltadorExpressionType WeltadorNodeType
        {
            get
            {
                return WeltadorExpressionType.Method;
            }
        }

        public override Type Type
        {
            get
            {
                // A call yields a DynamicValue, which matches what CallMethod returns after
                // rewriting.
                return typeof(DynamicValue);
            }
        }

        public string MethodName { get; }

        public ReadOnlyCollection<Expression> Arguments { get; }

        internal MethodExpression(string methodName, System.Collections.Generic.IEnumerable<Expression> arguments)
        {
            if (methodName == null)
            {
                throw new ArgumentNullException(nameof(methodName));
            }

            if (arguments == null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }

            this.MethodName = methodName;
            this.Arguments = ToReadOnly(arguments);
        }

        protected override Expression Accept(WeltadorExpressionVisitor visitor)
        {
            return visitor.VisitMethod(this);
        }

        public override string ToString()
        {
            return MethodName + "(" + String.Join(", ", this.Arguments) + ")";
        }

        public Expression Update(string methodName, ReadOnlyCollection<Expression> args)
        {
            // Both parts are compared by reference. A new node checks the name and arguments again
            // in the constructor.
            if (methodName == this.MethodName && args == this.Arguments)
            {
                return this;
            }

            return new MethodExpression(methodName, args);
        }
    }
}
