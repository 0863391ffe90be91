/*
 * Base for executors that run procedure steps against a context of type T, handling the shared
 * call kinds If, Return, Exit, Set and Break. ExecuteCommonCall dispatches on the method and casts
 * the args to the matching type, and returns None for any other method. Return, Exit and Break
 * mark their result as Returning, and Break also sets ShouldBreak. If answers with the shared True
 * or False, while Set yields a plain value.
 */
using WelriVio.AppData.Expressions;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using System;

namespace WelriVio.AppData.Execution
{
    public abstract class Executor<T>
        where T : ExecutionContext
    {
        protected ILogger Logger { get; }
        protected IExpressionRunner ExpressionRunner { get; }

        protected Executor(ILogger logger, IExpressionRunner expressionRunner)
        {
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            ExpressionRunner = expressionRunner ?? throw new ArgumentNullException(nameof(expressionRunner));
        }

        protected ExecuteResult ExecuteCommonCall(T context, CpiExecuteCallMethod method, CpiExecuteCallArgs args)
        {
            switch (method)
            {
                case CpiExecuteCallMethod.If:
                    // The cast assumes the args fit the method; mismatched args throw
                    // InvalidCastException.
                    return ExecuteIf(context, (CpiIfCallArgs)args);

                case CpiExecuteCallMethod.Return:
                    return ExecuteReturn(context, (CpiReturnCallArgs)args);

                case CpiExecuteCallMethod.Exit:
                    return ExecuteExit((CpiExitCallArgs)args);

                case CpiExecuteCallMethod.Set:
                    return ExecuteSet(context, (CpiSetCallArgs)args);

                case CpiExecuteCallMethod.Break:
                    return ExecuteBreak(context, (CpiBreakCallArgs)args);

                default:
                    return ExecuteResult.None;
            }
        }

        ExecuteResult ExecuteIf(T context, CpiIfCallArgs executeArgs)
        {
            // OfflineExpression takes precedence, and Expression is used only when it is null.
            // With neither present, the result is False.
            var ifCondition = executeArgs.OfflineExpression ?? executeArgs.Expression;
            if (ifCondition != null && RunExpressionCheck(context, ifCondition, nullValue: true))
            {
                return ExecuteResult.True;
            }

            return ExecuteResult.False;
        }

        ExecuteResult ExecuteBreak(T context, CpiBreakCallArgs args)
        {
            // Break reports Returning as well as ShouldBreak, and carries no value.
            return new ExecuteResult(null, true, shouldBreak: true);
        }

        protected bool RunExpressionCheck(T context, CpiExpression expression, bool nullValue)
        {
            if (expression == null)
            {
                return nullValue;
            }

            // QuickCheck can decide the answer without running the expression; the runner is
            // called only when it has no value.
            var quickCheck = expression.QuickCheck();
            if (quickCheck.HasValue)
            {
                return quickCheck.Value;
            }

            // A null or non-boolean result from the runner counts as false.
            return ExpressionRunner.Run(expression, context) as bool? ?? false;
        }

        ExecuteResult ExecuteReturn(T context, CpiReturnCallArgs args)
        {
            object value = null;

            // The sources are tried in order: the literal Value, then the named variable, then the
            // Return expression. The first one present wins, and with none the value is null.
            if (args.Value != null)
            {
                value = args.Value;
            }
            else if (!string.IsNullOrEmpty(args.Name))
            {
                value = context.GetValue(args.Name);
            }
            else if (args.Return != null)
            {
                value = ExpressionRunner.Run(args.Return, context);
            }

            // An empty string is normalized to null; for example, a named variable holding ""
            // returns null.
            if (Equals(value, string.Empty))
            {
                value = null;
            }

            return new ExecuteResult(value, returning: true);
        }

        ExecuteResult ExecuteExit(CpiExitCallArgs args)
        {
            // Exit passes its literal Return value through without evaluating it, and null args
            // give a null value.
            return new ExecuteResult(args?.Return, returning: true);
        }

        ExecuteResult ExecuteSet(T context, CpiSetCallArgs args)
        {
            object value = null;

            if (args.Value != null)
            {
                // String literals are interpolated against the context, unlike Return, which
                // passes its literal Value through unchanged.
                if (args.Value is string s)
                {
                    value = context.InterpolateString(s, true);
                }
                else
                {
                    value = args.Value;
                }
            }
            else if (!string.IsNullOrEmpty(args.Name))
            {
                value = context.GetValue(args.Name);
            }
            else if (args.Expression != null)
            {
                value = ExpressionRunner.Run(args.Expression, context);
            }

            if (Equals(value, string.Empty))
            {
                value = null;
            }

            // Unlike Return, the result is not Returning, so execution continues after a Set.
            return new ExecuteResult(value);
        }

        /// <summary>
        /// With a null context a bare ExecutionException is built; otherwise the context builds it.
        /// The exception is returned rather than thrown, so callers write throw Fail(...).
        /// </summary>
        protected static ExecutionException Fail(T context, string message)
        {
            if (context == null)
            {
                return new ExecutionException(message);
            }

            return context.Fail(message);
        }
    }
}
