// Stands in for MvvmCross 6: MvvmCross.Base.MvxParser, the character reader behind MvvmCross's text parsers.
using System;
using System.Globalization;
using System.Text;

namespace MvvmCross.Base
{
    /// <summary>
    /// Reads a text one character at a time. ReadValue reads a quoted string (single or double quotes, backslash escapes),
    /// a number (long, or double when it has a fraction or exponent), true/false, or null.
    /// </summary>
    public abstract class MvxParser
    {
        protected string FullText { get; private set; }

        protected int CurrentIndex { get; private set; }

        protected bool IsComplete => CurrentIndex >= FullText.Length;

        protected char CurrentChar => FullText[CurrentIndex];

        protected virtual void Reset(string textToParse)
        {
            FullText = textToParse ?? string.Empty;
            CurrentIndex = 0;
        }

        protected void MoveNext(uint increment = 1)
        {
            CurrentIndex += (int)increment;
        }

        protected void SkipWhitespace()
        {
            while (!IsComplete && char.IsWhiteSpace(CurrentChar))
                MoveNext();
        }

        protected void SkipWhitespaceAndCharacters(params char[] toSkip)
        {
            while (!IsComplete && (char.IsWhiteSpace(CurrentChar) || Array.IndexOf(toSkip, CurrentChar) >= 0))
                MoveNext();
        }

        protected object ReadValue()
        {
            if (IsComplete)
                throw new FormatException("Unexpected end of text at position " + CurrentIndex);
            var c = CurrentChar;
            if (c == '\'' || c == '"')
                return ReadQuotedString();
            if (char.IsDigit(c) || c == '-' || c == '+' || c == '.')
                return ReadNumber();
            if (char.IsLetter(c))
            {
                var word = ReadWord();
                switch (word.ToLowerInvariant())
                {
                    case "null":
                        return null;
                    case "true":
                        return true;
                    case "false":
                        return false;
                }
                throw new FormatException("Unexpected word '" + word + "' at position " + (CurrentIndex - word.Length));
            }
            throw new FormatException("Unexpected character '" + c + "' at position " + CurrentIndex);
        }

        protected string ReadQuotedString()
        {
            var quote = CurrentChar;
            MoveNext();
            var result = new StringBuilder();
            while (true)
            {
                if (IsComplete)
                    throw new FormatException("Unterminated string starting before position " + CurrentIndex);
                var c = CurrentChar;
                MoveNext();
                if (c == quote)
                    return result.ToString();
                if (c != '\\')
                {
                    result.Append(c);
                    continue;
                }
                if (IsComplete)
                    throw new FormatException("Unterminated escape at end of text");
                var escaped = CurrentChar;
                MoveNext();
                switch (escaped)
                {
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 't': result.Append('\t'); break;
                    case '0': result.Append('\0'); break;
                    case 'u':
                        if (CurrentIndex + 4 > FullText.Length)
                            throw new FormatException("Incomplete \\u escape at position " + CurrentIndex);
                        result.Append((char)int.Parse(FullText.Substring(CurrentIndex, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        MoveNext(4);
                        break;
                    default: result.Append(escaped); break;
                }
            }
        }

        private object ReadNumber()
        {
            var start = CurrentIndex;
            var isDecimal = false;
            while (!IsComplete && (char.IsDigit(CurrentChar) || "+-.eE".IndexOf(CurrentChar) >= 0))
            {
                isDecimal |= CurrentChar == '.' || CurrentChar == 'e' || CurrentChar == 'E';
                MoveNext();
            }
            var text = FullText.Substring(start, CurrentIndex - start);
            if (!isDecimal && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var whole))
                return whole;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
                return real;
            throw new FormatException("Invalid number '" + text + "' at position " + start);
        }

        private string ReadWord()
        {
            var start = CurrentIndex;
            while (!IsComplete && char.IsLetterOrDigit(CurrentChar))
                MoveNext();
            return FullText.Substring(start, CurrentIndex - start);
        }
    }
}
