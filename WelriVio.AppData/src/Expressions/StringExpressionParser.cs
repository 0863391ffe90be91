/*
 * A recursive-descent parser over a Lexer's token stream. Each precedence level calls the next
 * tighter level and loops on its own operators, so binary operators group to the left.
 * CurrentToken is always the unconsumed lookahead: Accept consumes it only on a match, and Expect
 * throws when it does not match. Parse builds one parser per text, requires that the whole input
 * is used, and disposes the lexer. Operands are coerced with JsonLogicParser.AsBool and AsDynamic,
 * so the resulting trees have the same shape as JsonLogic ones.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using WelriVio.AppData.StringExpressions;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Parses a text expression with the usual precedence: ?: below ||, then &amp;&amp;, equality,
    /// relations, + and -, * / and %, then unary ! and -. Identifiers are variable paths, and an
    /// identifier followed by parentheses is a method call.
    /// </summary>
    internal sealed class StringExpressionParser
    {
        private readonly Lexer _lexer;

        private StringExpressionParser(Lexer lexer)
        {
            _lexer = lexer;
            // This loads the first token so that ParseConditional starts with it as the lookahead.
            _lexer.Next();
        }

        public static Expression Parse(string text)
        {
            using (var lexer = new Lexer(new StringReader(text)))
            {
                var parser = new StringExpressionParser(lexer);
                var expression = parser.ParseConditional();
                // Input left over after a complete expression fails here. For "a b", a is parsed
                // and the parser stops at b.
                if (lexer.CurrentToken.Type != TokenType.Eof)
                    throw new ExpressionException($"Unexpected '{lexer.CurrentToken.Value}' in expression '{text}'");
                return expression;
            }
        }

        private TokenType Current => _lexer.CurrentToken.Type;

        private bool Accept(TokenType type)
        {
            if (Current != type)
                return false;
            _lexer.Next();
            return true;
        }

        private void Expect(TokenType type)
        {
            if (!Accept(type))
                throw new ExpressionException($"Expected {type} but found '{_lexer.CurrentToken.Value}'");
        }

        private Expression ParseConditional()
        {
            var condition = ParseOr();
            if (!Accept(TokenType.Question))
                return condition;

            // Both branches recurse into ParseConditional, so a ? b : c ? d : e groups as a ? b :
            // (c ? d : e). Both branches are made DynamicValue so the Condition's branch types
            // agree.
            var whenTrue = JsonLogicParser.AsDynamic(ParseConditional());
            Expect(TokenType.Colon);
            var whenFalse = JsonLogicParser.AsDynamic(ParseConditional());
            return Expression.Condition(JsonLogicParser.AsBool(condition), whenTrue, whenFalse);
        }

        private Expression ParseOr()
        {
            var left = ParseAnd();
            while (Accept(TokenType.Or))
                left = Expression.OrElse(JsonLogicParser.AsBool(left), JsonLogicParser.AsBool(ParseAnd()));
            return left;
        }

        private Expression ParseAnd()
        {
            var left = ParseEquality();
            while (Accept(TokenType.And))
                left = Expression.AndAlso(JsonLogicParser.AsBool(left), JsonLogicParser.AsBool(ParseEquality()));
            return left;
        }

        private Expression ParseEquality()
        {
            var left = ParseRelational();
            while (true)
            {
                // Binary turns both sides into DynamicValue. a == b == c groups as (a == b) == c.
                if (Accept(TokenType.Equal))
                    left = Binary(ExpressionType.Equal, left, ParseRelational());
                else if (Accept(TokenType.NotEqual))
                    left = Binary(ExpressionType.NotEqual, left, ParseRelational());
                else
                    return left;
            }
        }

        private Expression ParseRelational()
        {
            var left = ParseAdditive();
            while (true)
            {
                if (Accept(TokenType.Less))
                    left = Binary(ExpressionType.LessThan, left, ParseAdditive());
                else if (Accept(TokenType.LessOrEqual))
                    left = Binary(ExpressionType.LessThanOrEqual, left, ParseAdditive());
                else if (Accept(TokenType.Greater))
                    left = Binary(ExpressionType.GreaterThan, left, ParseAdditive());
                else if (Accept(TokenType.GreaterOrEqual))
                    left = Binary(ExpressionType.GreaterThanOrEqual, left, ParseAdditive());
                else
                    return left;
            }
        }

        private Expression ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (true)
            {
                // Grouping is to the left, so 10 - 3 - 2 is (10 - 3) - 2, which gives 5.
                if (Accept(TokenType.Plus))
                    left = Binary(ExpressionType.Add, left, ParseMultiplicative());
                else if (Accept(TokenType.Minus))
                    left = Binary(ExpressionType.Subtract, left, ParseMultiplicative());
                else
                    return left;
            }
        }

        private Expression ParseMultiplicative()
        {
            var left = ParseUnary();
            while (true)
            {
                if (Accept(TokenType.Multiply))
                    left = Binary(ExpressionType.Multiply, left, ParseUnary());
                else if (Accept(TokenType.Divide))
                    left = Binary(ExpressionType.Divide, left, ParseUnary());
                else if (Accept(TokenType.Modulo))
                    left = Binary(ExpressionType.Modulo, left, ParseUnary());
                else
                    return left;
            }
        }

        private Expression ParseUnary()
        {
            // Unary operators bind tighter than binary ones and can repeat. "--x" is -(-x), "-2 *
            // 3" is (-2) * 3, and a negative literal is negation of a constant.
            if (Accept(TokenType.Not))
                return Expression.Not(JsonLogicParser.AsBool(ParseUnary()));
            if (Accept(TokenType.Minus))
                return Expression.Negate(JsonLogicParser.AsDynamic(ParseUnary()));
            return ParsePrimary();
        }

        private Expression ParsePrimary()
        {
            var token = _lexer.CurrentToken;
            switch (token.Type)
            {
                case TokenType.Number:
                    _lexer.Next();
                    // The dot alone decides the type. "2" gives long 2 and "2.5" gives double 2.5,
                    // both read with the invariant culture, and an integer too large for long
                    // throws OverflowException.
                    return token.Value.IndexOf('.') >= 0
                        ? WeltadorExpression.Value(double.Parse(token.Value, CultureInfo.InvariantCulture))
                        : WeltadorExpression.Value(long.Parse(token.Value, CultureInfo.InvariantCulture));
                case TokenType.String:
                    _lexer.Next();
                    return WeltadorExpression.Value(Unquote(token.Value));
                case TokenType.True:
                    _lexer.Next();
                    // true and false become plain bool constants, not DynamicValue.
                    return Expression.Constant(true);
                case TokenType.False:
                    _lexer.Next();
                    return Expression.Constant(false);
                case TokenType.Null:
                    _lexer.Next();
                    return WeltadorExpression.Value(null);
                case TokenType.Identifier:
                    _lexer.Next();
                    // An identifier without a following "(" is a variable path. With one it is a
                    // method call, and "f()" gives zero arguments.
                    if (!Accept(TokenType.OpenParen))
                        return WeltadorExpression.VarAccess(token.Value);
                    var args = new List<Expression>();
                    if (!Accept(TokenType.CloseParen))
                    {
                        do
                        {
                            // Each argument is a full conditional expression converted to
                            // DynamicValue, and arguments are separated by commas.
                            args.Add(JsonLogicParser.AsDynamic(ParseConditional()));
                        }
                        while (Accept(TokenType.Comma));
                        Expect(TokenType.CloseParen);
                    }
                    return WeltadorExpression.Method(token.Value, args.ToArray());
                case TokenType.OpenParen:
                    _lexer.Next();
                    var inner = ParseConditional();
                    Expect(TokenType.CloseParen);
                    return inner;
                default:
                    throw new ExpressionException(token.Type == TokenType.Eof ? "Unexpected end of expression" : $"Unexpected '{token.Value}' in expression");
            }
        }

        private static Expression Binary(ExpressionType type, Expression left, Expression right)
            => Expression.MakeBinary(type, JsonLogicParser.AsDynamic(left), JsonLogicParser.AsDynamic(right));

        private static string Unquote(string text)
        {
            var sb = new StringBuilder(text.Length);
            // The first and last characters, the quotes, are dropped, and a character after a
            // backslash is taken literally. For 'a\'b' the result is a'b, and "\n" yields "n".
            // Text shorter than two characters gives "".
            for (var i = 1; i < text.Length - 1; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length - 1)
                    i++;
                sb.Append(text[i]);
            }
            return sb.ToString();
        }
    }
}
