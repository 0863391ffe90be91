/*
 * Splits text read from a TextReader into tokens, one line at a time. The constructor loads the
 * first non-empty line. Each Next call reads tokens until it finds one that is not a space, trying
 * the token definitions in their returned order and taking the first that matches at the start of
 * the remaining line. When a line is used up, the next non-empty one is loaded, so no token spans
 * a line break, and a null line marks the end. Disposing the lexer disposes the reader.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace WelriVio.AppData.StringExpressions
{
    internal sealed class Lexer : IDisposable
    {
        readonly TextReader _reader;
        readonly TokenDefinition[] _tokenDefinitions;

        int _lineNumber;
        int _position;

        string _lineRemaining;

        public Token CurrentToken { get; private set; }

        public Lexer(TextReader reader)
        {
            _reader = reader;
            _tokenDefinitions = TokenDefinition.GetDefinitions();
            NextLine();
        }

        /// <summary>
        /// Empty lines are skipped, but _lineNumber still counts them, so it stays the reader's
        /// line number for error messages.
        /// </summary>
        void NextLine()
        {
            do
            {
                _lineRemaining = _reader.ReadLine();
                _lineNumber++;
                _position = 0;
            }
            while (_lineRemaining != null && _lineRemaining.Length == 0);
        }

        /// <summary>
        /// Returns false once the end is reached, which leaves CurrentToken as the Eof token.
        /// </summary>
        public bool Next()
        {
            do
            {
                ReadToken();
            }
            while (CurrentToken.Type != TokenType.Eof && CurrentToken.Type == TokenType.Space);
            return CurrentToken.Type != TokenType.Eof;
        }

        /// <summary>
        /// Consumes one token from the front of the current line and advances _position by its
        /// length. When no definition matches, it throws with the line number, column and remaining
        /// text.
        /// </summary>
        void ReadToken()
        {
            if(_lineRemaining == null)
            {
                CurrentToken = new Token(TokenType.Eof, null);
                return;
            }

            foreach (var definition in _tokenDefinitions)
            {
                // A length of zero or less means the definition does not match here.
                int matchLength = definition.Match(_lineRemaining);
                if (matchLength > 0)
                {
                    _position += matchLength;
                    CurrentToken = new Token(definition.LexerToken, _lineRemaining.Substring(0, matchLength));
                    _lineRemaining = _lineRemaining.Substring(matchLength);
                    if(_lineRemaining.Length == 0)
                    {
                        NextLine();
                    }
                    return;
                }
            }

            // Unable to lex the string with a valid token
            throw new Exception($"Unable to match against any tokens at line {_lineNumber} position {_position} \"{_lineRemaining}\"");
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
