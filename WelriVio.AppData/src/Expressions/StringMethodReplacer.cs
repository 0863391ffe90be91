/*
 * A visitor that rewrites each MethodExpression into a static call of CallMethod, passing the
 * method name and an array of arguments. FwFunctions.FindPure is checked at rewrite time for the
 * name and argument count, so unknown calls fail before evaluation. Arguments are visited first,
 * so nested method calls are rewritten too.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using WelriVio.AppData.Execution.Procedures.Functions;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Turns method calls in a text expression into calls of the procedure functions that need
    /// no procedure state: String, DateTime and Convert, e.g. String.ToUpper(Name).
    /// </summary>
    internal sealed class StringMethodReplacer : WeltadorExpressionVisitor
    {
        private static readonly MethodInfo CallMethodMethod = typeof(StringMethodReplacer).GetTypeInfo().GetDeclaredMethod(nameof(CallMethod));

        public static Expression Rewrite(Expression expression)
        {
            return new StringMethodReplacer().Visit(expression);
        }

        protected internal override Expression VisitMethod(MethodExpression exp)
        {
            var args = exp.Arguments.Select(x => Visit(x)).ToArray();
            if (FwFunctions.FindPure(exp.MethodName, args.Length) == null)
                throw new ExpressionException($"Method call '{exp.MethodName}' is not supported here");

            // The lookup runs again on each evaluation inside CallMethod, so the tree holds only
            // the name, not the function.
            return Expression.Call(CallMethodMethod, Expression.Constant(exp.MethodName), Expression.NewArrayInit(typeof(DynamicValue), args));
        }

        private static DynamicValue CallMethod(string methodName, DynamicValue[] args)
        {
            var function = FwFunctions.FindPure(methodName, args.Length);
            // Execute gets null as its first argument and the raw argument values. The result's
            // Value is wrapped again as a DynamicValue.
            return new DynamicValue(function.Execute(null, args.Select(x => x.Value).ToArray()).Value);
        }
    }
}
