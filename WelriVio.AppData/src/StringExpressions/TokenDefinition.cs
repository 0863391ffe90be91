/*
 * Lexer rules: each definition compiles its pattern anchored to the start of the text and reports
 * how many characters it reads. GetDefinitions lists the rules in priority order. For example,
 * trueValue is not True because \b fails there, so it reads as one Identifier. The text a.b is a
 * single Identifier. In 12. the Number rule reads only 12 and leaves the dot.
 */
using System;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.StringExpressions
{
    /// <summary>
    /// A token kind and the pattern that reads it from the start of the remaining text.
    /// </summary>
    internal sealed class TokenDefinition
    {
        private readonly Regex _regex;

        public TokenType LexerToken { get; }

        public TokenDefinition(TokenType lexerToken, string pattern)
        {
            LexerToken = lexerToken;
            // \G ties the match to the search start, and the group makes that hold for every
            // alternative. A match running past ten seconds throws RegexMatchTimeoutException.
            _regex = new Regex(@"\G(?:" + pattern + ")", RegexOptions.CultureInvariant, TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// The length of the match at the start of the text, or 0 for none.
        /// </summary>
        public int Match(string text)
        {
            // Matching starts at index 0, so the caller must pass the remaining text. No
            // GetDefinitions pattern can match zero characters, so 0 means no match.
            var match = _regex.Match(text);
            return match.Success ? match.Length : 0;
        }

        /// <summary>
        /// Longer operators come before their prefixes and keywords before identifiers.
        /// </summary>
        public static TokenDefinition[] GetDefinitions() => new[]
        {
            new TokenDefinition(TokenType.Space, @"\s+"),
            new TokenDefinition(TokenType.Number, @"\d+(\.\d+)?"),
            new TokenDefinition(TokenType.String, @"'(?:[^'\\]|\\.)*'"),
            new TokenDefinition(TokenType.String, "\"(?:[^\"\\\\]|\\\\.)*\""),
            new TokenDefinition(TokenType.True, @"true\b"),
            new TokenDefinition(TokenType.False, @"false\b"),
            new TokenDefinition(TokenType.Null, @"null\b"),
            new TokenDefinition(TokenType.Identifier, @"[A-Za-z_$][A-Za-z0-9_$]*(?:\.[A-Za-z_$][A-Za-z0-9_$]*)*"),
            new TokenDefinition(TokenType.Equal, "=="),
            new TokenDefinition(TokenType.NotEqual, "!="),
            new TokenDefinition(TokenType.LessOrEqual, "<="),
            new TokenDefinition(TokenType.GreaterOrEqual, ">="),
            new TokenDefinition(TokenType.And, "&&"),
            new TokenDefinition(TokenType.Or, @"\|\|"),
            new TokenDefinition(TokenType.Less, "<"),
            new TokenDefinition(TokenType.Greater, ">"),
            new TokenDefinition(TokenType.Not, "!"),
            new TokenDefinition(TokenType.Plus, @"\+"),
            new TokenDefinition(TokenType.Minus, "-"),
            new TokenDefinition(TokenType.Multiply, @"\*"),
            new TokenDefinition(TokenType.Divide, "/"),
            new TokenDefinition(TokenType.Modulo, "%"),
            new TokenDefinition(TokenType.Question, @"\?"),
            new TokenDefinition(TokenType.Colon, ":"),
            new TokenDefinition(TokenType.OpenParen, @"\("),
            new TokenDefinition(TokenType.CloseParen, @"\)"),
            new TokenDefinition(TokenType.Comma, ","),
        };
    }
}
