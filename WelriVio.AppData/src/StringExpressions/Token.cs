/*
 * Immutable lexer token holding its kind and the matched text; ToString gives, for example, Number
 * '12'.
 */
namespace WelriVio.AppData.StringExpressions
{
    internal sealed class Token
    {
        public TokenType Type { get; }

        public string Value { get; }

        public Token(TokenType type, string value)
        {
            Type = type;
            Value = value;
        }

        public override string ToString() => Type + " '" + Value + "'";
    }
}
