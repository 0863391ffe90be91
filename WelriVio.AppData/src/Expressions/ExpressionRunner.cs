/*
 * Evaluates stored expressions against a value provider and expands interpolated strings. Run
 * parses an expression's JsonLogic into a tree and rewrites it: in-lists become equality chains,
 * variable reads become provider lookups and method nodes become provider calls. It then compiles
 * the tree once and keeps the delegate on the expression itself. RunCheck wraps Run for yes/no
 * conditions and turns nulls, non-boolean results and exceptions into false; GetEmphasis uses
 * RunCheck to pick a key.
 */
using WelriVio.AppData.StringExpressions;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace WelriVio.AppData.Expressions
{
    public sealed class ExpressionRunner : IExpressionRunner
    {
        private readonly ILogger _logger;

        public ExpressionRunner(ILogger logger)
        {
            _logger = logger;
        }

        public object Run(CpiExpression expression, IExpressionValueProvider valueProvider)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            // The compiled delegate is cached on the CpiExpression. Parsing, rewriting and
            // compiling happen on the first Run for each expression object, and later calls only
            // invoke the delegate.
            Func<IExpressionValueProvider, object> cache = expression.ExpressionCache as Func<IExpressionValueProvider, object>;
            if (cache == null)
            {
                Expression expr = WeltadorExpression.FromJsonLogic(expression.JsonLogic);
                ParameterExpression valueProviderParam = Expression.Parameter(typeof(IExpressionValueProvider), "ValueProvider");
                // Each rewriter takes the previous one's output: in-lists first, then variable
                // reads, then method nodes. The Convert to object lets a result of any type, value
                // types included, come back boxed through the one delegate signature.
                UnaryExpression resultExpr = Expression.Convert(
                    MethodCallReplacer.Rewrite(
                        ValueProviderReplacer.Rewrite(
                            InToIfRewriter.Rewrite(expr),
                            valueProviderParam),
                        valueProviderParam),
                    typeof(object));

                DisallowVarChecker.Check(resultExpr);
                DisallowMethodChecker.Check(resultExpr);

                cache = Expression.Lambda<Func<IExpressionValueProvider, object>>(resultExpr, valueProviderParam).Compile();
                expression.ExpressionCache = cache;
            }

            return cache(valueProvider);
        }

        public bool RunCheck(CpiExpression expression, IExpressionValueProvider valueProvider, bool nullValue)
        {
            if (expression == null)
            {
                return nullValue;
            }

            bool? quickCheck = expression.QuickCheck();
            if (quickCheck != null)
            {
                return quickCheck.Value;
            }

            if (valueProvider == null)
            {
                return false;
            }

            try
            {
                // Only a boxed bool counts. A result of 1 or "true" is not a bool, so as bool?
                // yields null and the check returns false.
                return (Run(expression, valueProvider) as bool?) ?? false;
            }
            catch (Exception ex)
            {
                // Any failure while compiling or running is logged, when a logger exists, and
                // treated as a failed check instead of being rethrown.
                _logger?.HandleException(ExceptionType.ERROR, ex);
                return false;
            }
        }

        private readonly ConcurrentDictionary<string, InterpolatedString> _interpolatedString = new ConcurrentDictionary<string, InterpolatedString>();

        /// <summary>
        /// <paramref name="localize"/> Condition is moved inside the InterpolatedString because the string may contain options.
        /// <paramref name="isUrl"/> Used to encode the interpolated string. Can not return null if the string is null if set to true.
        /// </summary>
        public string InterpolateString(string str, IStringExpressionValueProvider valueProvider, bool localize = true, bool isUrl = false)
        {
            // A null str shares the empty string's cache entry. When the entry is null, the input
            // is returned unchanged, so a null str then comes back as null.
            InterpolatedString interpolatedString = _interpolatedString.GetOrAdd(str ?? string.Empty, CreateStringExpression);
            if (interpolatedString != null)
            {
                return interpolatedString.GetString(valueProvider, localize, isUrl);
            }

            return str;
        }

        private InterpolatedString CreateStringExpression(string str)
        {
            InterpolatedString interpolatedString = new InterpolatedString(_logger, str);
            if (interpolatedString.IsBasicString)
            {
                // Storing null marks the text as having nothing to interpolate, so every later
                // call skips GetString for it.
                return null;
            }

            return interpolatedString;
        }
    }

    public static class ExpressionRunnerExtensions 
    {
        /// <summary>
        /// Each dictionary contributes only the entry FirstOrDefault yields; an empty dictionary
        /// gives a default pair with a null value and is skipped. The key of the first dictionary
        /// whose condition passes is returned, so array order sets priority.
        /// </summary>
        public static string GetEmphasis(this IExpressionRunner expressionRunner, Dictionary<string, CpiExpression>[] emphases, IExpressionValueProvider valueProvider)
        {
            if (emphases == null || emphases.Length == 0)
            {
                return null;
            }

            foreach (var item in emphases)
            {
                var firstEmphasis = item.FirstOrDefault();

                if (firstEmphasis.Value != null)
                {
                    if (expressionRunner.RunCheck(firstEmphasis.Value, valueProvider, false))
                    {
                        return firstEmphasis.Key;
                    }
                }
            }

            return null;
        }
    }
}
