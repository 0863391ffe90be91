/*
 * Comparison operators; the second group are aliases, e.g. Equal has the same value as Equals.
 */
namespace WelriVio.AppData.AttributeExpressions
{
    public enum AttributeCompareOperator
    {
        Equals,
        NotEquals,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        Equal = Equals,
        NotEqual = NotEquals,
        Greater = GreaterThan,
        GreaterOrEqual = GreaterThanOrEqual,
        Less = LessThan,
        LessOrEqual = LessThanOrEqual
    }
}
