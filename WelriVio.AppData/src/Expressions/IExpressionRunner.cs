/*
 * Evaluates expressions against a value provider: Run returns a value, RunCheck a condition, and
 * InterpolateString fills in a string's placeholders.
 */
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Expressions
{
    public interface IExpressionRunner
    {
        object Run(CpiExpression expression, IExpressionValueProvider valueProvider);

        bool RunCheck(CpiExpression expression, IExpressionValueProvider valueProvider, bool nullValue);

        string InterpolateString(string str, IStringExpressionValueProvider valueProvider, bool localize = true, bool isUrl = false);
    }
}
