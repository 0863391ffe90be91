/*
 * Two operators for joining attribute expressions: And, Or.
 */
namespace WelriVio.AppData.AttributeExpressions
{
    public enum AttributeLogicalOperator
    {
        And,
        Or
    }
}
