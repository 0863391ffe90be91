/*
 * Kinds of attribute expression; Logic is an alias of Logical.
 */
namespace WelriVio.AppData.AttributeExpressions
{
    public enum AttributeExpressionType
    {
        Compare,
        Like,
        Logical,
        Logic = Logical
    }
}
