/*
 * Splits a PdfStream into PDF syntax tokens: delimiters, numbers, names, literal and hex strings,
 * and keywords such as obj, stream and xref. ReadToken reads one byte to choose the kind of token,
 * then hands off to ReadNumber, ReadName, ReadLiteralString or ReadHexString. Those helpers write
 * the decoded bytes into the caller's buffer and return how many they wrote. The only shared state
 * is the stream position: when a reader consumes a byte past the end of its token, it steps back
 * with Seek(-1) so that the next call starts on that byte. The buffer caps the token length.
 * Numbers and names stop when it is full and leave the rest in the stream, while strings skip
 * their remainder.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds no state besides the stream, so consecutive calls must be made in token order on the
    /// same position.
    /// </summary>
    internal class Tokenizer
    {
        /// <summary>
        /// Must support Seek with SeekOrigin.Current, because most readers step back one byte after
        /// reading past a token.
        /// </summary>
        private PdfStream stream;

        internal Tokenizer(PdfStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Accepts the ASCII ranges '0'-'9' (48-57), 'A'-'F' (65-70) and 'a'-'f' (97-102). Any
        /// other int, including -1 for end of stream, gives false.
        /// </summary>
        internal static bool IsHexDigit(int value)
        {
            if ((value < 48 || value > 57) && (value < 65 || value > 70))
            {
                return value >= 97 && value <= 102;
            }
            return true;
        }

        /// <summary>
        /// Gives the nibble value of an ASCII hex digit, for example 'c' (99) gives 99 - 97 + 10 =
        /// 12. A non-hex value gives 0, so callers have to screen input first, as ReadHexString
        /// does through its case labels.
        /// </summary>
        internal static int HexDigitValue(int value)
        {
            if (value >= 48 && value <= 57)
            {
                return value - 48;
            }
            if (value >= 65 && value <= 70)
            {
                return value - 65 + 10;
            }
            if (value >= 97 && value <= 102)
            {
                return value - 97 + 10;
            }
            return 0;
        }

        /// <summary>
        /// Maps the first length bytes of buffer to a keyword token, using an exact, case-sensitive
        /// whole-word match. Anything else, including length 0, gives Keyword.
        /// </summary>
        internal static TokenType GetKeywordType(byte[] buffer, int length)
        {
            // The switch on the first byte narrows the choice, and each branch then checks the
            // exact length and every byte, so a prefix such as "tru" or a longer word such as
            // "trueX" falls through to Keyword.
            if (length > 0)
            {
                switch (buffer[0])
                {
                    // A lone 'R' is the reference marker, as in an indirect reference like "1 0
                    // R".
                    case 82:
                        if (length == 1 && buffer[0] == 82)
                        {
                            return TokenType.Reference;
                        }
                        break;
                    // The bytes here spell "true" and "trailer" in ASCII.
                    case 116:
                        if (length == 4 && buffer[0] == 116 && buffer[1] == 114 && buffer[2] == 117 && buffer[3] == 101)
                        {
                            return TokenType.True;
                        }
                        if (length == 7 && buffer[0] == 116 && buffer[1] == 114 && buffer[2] == 97 && buffer[3] == 105 && buffer[4] == 108 && buffer[5] == 101 && buffer[6] == 114)
                        {
                            return TokenType.Trailer;
                        }
                        break;
                    case 102:
                        if (length == 5 && buffer[0] == 102 && buffer[1] == 97 && buffer[2] == 108 && buffer[3] == 115 && buffer[4] == 101)
                        {
                            return TokenType.False;
                        }
                        break;
                    case 110:
                        if (length == 4 && buffer[0] == 110 && buffer[1] == 117 && buffer[2] == 108 && buffer[3] == 108)
                        {
                            return TokenType.Null;
                        }
                        break;
                    case 111:
                        if (length == 3 && buffer[0] == 111 && buffer[1] == 98 && buffer[2] == 106)
                        {
                            return TokenType.Obj;
                        }
                        break;
                    // Both endobj and endstream start with 'e', so the length decides which
                    // pattern to check.
                    case 101:
                        if (length == 6 && buffer[0] == 101 && buffer[1] == 110 && buffer[2] == 100 && buffer[3] == 111 && buffer[4] == 98 && buffer[5] == 106)
                        {
                            return TokenType.EndObj;
                        }
                        if (length == 9 && buffer[0] == 101 && buffer[1] == 110 && buffer[2] == 100 && buffer[3] == 115 && buffer[4] == 116 && buffer[5] == 114 && buffer[6] == 101 && buffer[7] == 97 && buffer[8] == 109)
                        {
                            return TokenType.EndStream;
                        }
                        break;
                    // Both stream and startxref start with 's', so the length decides which
                    // pattern to check.
                    case 115:
                        if (length == 6 && buffer[0] == 115 && buffer[1] == 116 && buffer[2] == 114 && buffer[3] == 101 && buffer[4] == 97 && buffer[5] == 109)
                        {
                            return TokenType.Stream;
                        }
                        if (length == 9 && buffer[0] == 115 && buffer[1] == 116 && buffer[2] == 97 && buffer[3] == 114 && buffer[4] == 116 && buffer[5] == 120 && buffer[6] == 114 && buffer[7] == 101 && buffer[8] == 102)
                        {
                            return TokenType.StartXref;
                        }
                        break;
                    case 120:
                        if (length == 4 && buffer[0] == 120 && buffer[1] == 114 && buffer[2] == 101 && buffer[3] == 102)
                        {
                            return TokenType.Xref;
                        }
                        break;
                }
            }
            return TokenType.Keyword;
        }

        /// <summary>
        /// Skips bytes that SyntaxHelper.IsWhiteSpace accepts. The first rejected byte is pushed
        /// back so the next read sees it, but nothing is pushed back at end of stream.
        /// </summary>
        internal void SkipWhiteSpace()
        {
            // ReadToken has already consumed one whitespace byte before calling this, so this loop
            // handles only the whitespace that follows it.
            int current;
            bool isWhiteSpace;
            do
            {
                current = stream.ReadByte();
                isWhiteSpace = SyntaxHelper.IsWhiteSpace(current);
            }
            while (isWhiteSpace);
            // At end of stream nothing was read, so there is no byte to step back over.
            if (current != -1)
            {
                stream.Seek(-1L, SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Consumes the comment up to and including the first LF or CR, or up to end of stream. For
        /// a CR LF ending it stops after the CR, and ReadToken then reads the LF as whitespace.
        /// </summary>
        internal void SkipComment()
        {
            int current;
            do
            {
                current = stream.ReadByte();
                if (current == 10)
                {
                    break;
                }
            } while (current != 13 && current != -1);
        }

        /// <summary>
        /// Reads a number. The first byte is consumed and pushed back if it cannot start one. A
        /// leading '.' gives Real. Otherwise the type stays Integer until a '.' is read.
        /// Input is truncated at buffer.Length.
        /// </summary>
        internal int ReadNumber(byte[] buffer, out TokenType tokenType)
        {
            int length = 0;
            tokenType = TokenType.Integer;
            bool readFraction = false;
            bool readInteger = false;
            int current = stream.ReadByte();
            // At end of stream nothing is written: the method returns 0 with tokenType still
            // Integer and no step back.
            if (current != -1)
            {
                switch (current)
                {
                    case 46:
                        buffer[length++] = (byte)current;
                        tokenType = TokenType.Real;
                        readFraction = true;
                        break;
                    case 43:
                    case 45:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        buffer[length++] = (byte)current;
                        readInteger = true;
                        break;
                    default:
                        // A byte that cannot start a number is pushed back, and the method returns
                        // 0 as an Integer.
                        stream.Seek(-1L, SeekOrigin.Current);
                        break;
                }
            }
            // The integer phase stops at the first '.', which hands over to the fraction phase, or
            // at any other non-number byte, which is pushed back. For example, "-12.5 " gives
            // "-12" here, then ".5" in the fraction phase, with length 5 and type Real, and the
            // space is left for the next read.
            if (readInteger)
            {
                bool done = false;
                // If the buffer fills, the loop ends without reading again, so any remaining
                // digits stay in the stream and become the next token.
                while (length < buffer.Length)
                {
                    current = stream.ReadByte();
                    switch (current)
                    {
                        case -1:
                            done = true;
                            break;
                        // The '.' is stored and the loop ends. If that write fills the buffer, the
                        // fraction loop below does not run.
                        case 46:
                            buffer[length++] = (byte)current;
                            tokenType = TokenType.Real;
                            readFraction = true;
                            done = true;
                            break;
                        case 43:
                        case 45:
                        case 48:
                        case 49:
                        case 50:
                        case 51:
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                        case 56:
                        case 57:
                            buffer[length++] = (byte)current;
                            break;
                        default:
                            stream.Seek(-1L, SeekOrigin.Current);
                            done = true;
                            break;
                    }
                    if (done)
                    {
                        break;
                    }
                }
            }
            // The fraction phase accepts only the digits 0-9. A second '.' or a sign ends it and
            // is pushed back.
            if (readFraction)
            {
                bool done = false;
                while (length < buffer.Length)
                {
                    current = stream.ReadByte();
                    if (current != -1)
                    {
                        if (current >= 48 && current <= 57)
                        {
                            buffer[length++] = (byte)current;
                        }
                        else
                        {
                            stream.Seek(-1L, SeekOrigin.Current);
                            done = true;
                        }
                    }
                    else
                    {
                        done = true;
                    }
                    if (done)
                    {
                        break;
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Called with the stream just past the '/' for a name, or at the first byte of a keyword.
        /// The name ends at whitespace or a delimiter byte, which is pushed back and not stored.
        /// The loop checks for free space before each read, so the first byte of each step always
        /// fits.
        /// </summary>
        internal int ReadName(byte[] buffer)
        {
            int length = 0;
            bool done = false;
            while (length < buffer.Length)
            {
                int current = stream.ReadByte();
                switch (current)
                {
                    case -1:
                        done = true;
                        break;
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                    case 37:
                    case 40:
                    case 41:
                    case 47:
                    case 60:
                    case 62:
                    case 91:
                    case 93:
                    case 123:
                    case 125:
                        // The byte that ended the name is pushed back so ReadToken can treat it as
                        // a delimiter or whitespace.
                        stream.Seek(-1L, SeekOrigin.Current);
                        done = true;
                        break;
                    // Each '#' escape can write up to three bytes. Bytes that do not fit in the
                    // buffer are dropped.
                    case 35:
                        {
                            // readSecond becomes false when the first byte after '#' is not a hex
                            // digit. high and low stay -1 until a valid digit sets them, which is
                            // how the last step tells a complete escape apart.
                            bool readSecond = true;
                            int high = -1;
                            int low = -1;
                            int first = stream.ReadByte();
                            if (first >= 48 && first <= 57)
                            {
                                // The first digit supplies the upper nibble, for example '4' gives
                                // 4 << 4 = 64.
                                high = first - 48 << 4;
                            }
                            else if (first >= 65 && first <= 70)
                            {
                                high = first - 65 + 10 << 4;
                            }
                            else if (first >= 97 && first <= 102)
                            {
                                high = first - 97 + 10 << 4;
                            }
                            else if (first == -1)
                            {
                                buffer[length++] = 35;
                                if (length < buffer.Length) buffer[length++] = (byte)first;
                                done = true;
                            }
                            else
                            {
                                // A non-hex byte after '#' is stored as-is with the '#', for
                                // example "#z" gives '#','z'. That byte is consumed and not pushed
                                // back.
                                buffer[length++] = 35;
                                if (length < buffer.Length) buffer[length++] = (byte)first;
                                readSecond = false;
                            }
                            if (!done && readSecond)
                            {
                                int second = stream.ReadByte();
                                if (second >= 48 && second <= 57)
                                {
                                    low = second - 48;
                                }
                                else if (second >= 65 && second <= 70)
                                {
                                    low = second - 65 + 10;
                                }
                                else if (second >= 97 && second <= 102)
                                {
                                    low = second - 97 + 10;
                                }
                                else if (second == -1)
                                {
                                    buffer[length++] = 35;
                                    if (length < buffer.Length) buffer[length++] = (byte)first;
                                    done = true;
                                }
                                else
                                {
                                    // An invalid second digit keeps all three bytes, for example
                                    // "#4z" gives '#','4','z', limited to whatever space is left.
                                    buffer[length++] = 35;
                                    if (length < buffer.Length) buffer[length++] = (byte)first;
                                    if (length < buffer.Length) buffer[length++] = (byte)second;
                                }
                            }
                            if (!done && high != -1 && low != -1)
                            {
                                // Only a complete escape reaches this step, and it writes one
                                // byte: for example "#4a" gives 64 + 10 = 74. No earlier write
                                // happened in this step, so the loop's space check still covers
                                // it.
                                buffer[length++] = (byte)(high + low);
                            }
                            break;
                        }
                    default:
                        buffer[length++] = (byte)current;
                        break;
                }
                if (done)
                {
                    break;
                }
            }
            return length;
        }

        /// <summary>
        /// Reads a literal string after its opening '('. Balanced inner parentheses are kept, and
        /// the matching ')' ends the string without being stored. Escapes are decoded. End of
        /// stream also ends reading. A buffer that fills first keeps the bytes that fit, and the
        /// rest of the string up to its matching ')' is skipped.
        /// </summary>
        internal int ReadLiteralString(byte[] buffer)
        {
            // depth counts open parentheses, starting at 1 for the '(' that ReadToken has already
            // consumed. Each pass of the loop writes at most one byte, so the loop guard alone
            // keeps position in range.
            int position = 0;
            // Stays at buffer.Length only when the loop ends because the buffer is full.
            int length = buffer.Length;
            int depth = 1;
            int octal = 0;
            int current = 0;
            while (position < buffer.Length)
            {
                current = stream.ReadByte();
                switch (current)
                {
                    case 40:
                        depth++;
                        buffer[position++] = (byte)current;
                        break;
                    case 41:
                        // The matching ')' sets length and pushes position to the end so the loop
                        // exits. An inner ')' is kept as data.
                        depth--;
                        if (depth == 0)
                        {
                            length = position;
                            position = buffer.Length;
                        }
                        else
                        {
                            buffer[position++] = (byte)current;
                        }
                        break;
                    case 92:
                        current = stream.ReadByte();
                        switch (current)
                        {
                            case -1:
                                length = position;
                                position = buffer.Length;
                                break;
                            // A backslash followed by LF is a line continuation and adds nothing
                            // to the output.
                            case 10:
                                break;
                            case 92:
                                buffer[position++] = 92;
                                break;
                            case 40:
                                buffer[position++] = 40;
                                break;
                            case 41:
                                buffer[position++] = 41;
                                break;
                            case 110:
                                buffer[position++] = 10;
                                break;
                            case 114:
                                buffer[position++] = 13;
                                break;
                            case 116:
                                buffer[position++] = 9;
                                break;
                            case 98:
                                buffer[position++] = 8;
                                break;
                            case 102:
                                buffer[position++] = 12;
                                break;
                            case 13:
                                // A backslash followed by CR, or by CR LF, also adds nothing. The
                                // continue goes back to the outer while loop, because in C#
                                // continue applies to the loop and not to the switch. A byte after
                                // the CR other than LF is pushed back.
                                current = stream.ReadByte();
                                switch (current)
                                {
                                    case 10:
                                    case -1:
                                        continue;
                                }
                                stream.Seek(-1L, SeekOrigin.Current);
                                break;
                            case 48:
                            case 49:
                            case 50:
                            case 51:
                            case 52:
                            case 53:
                            case 54:
                            case 55:
                            case 56:
                            case 57:
                                {
                                    // Reads up to three digits in base 8. For example "\101" gives
                                    // 1, then 1*8+0 = 8, then 8*8+1 = 65. The cast keeps the low 8
                                    // bits, so "\777" (511) is stored as 255. A byte that ends the
                                    // escape early is pushed back unless it is end of stream.
                                    octal = current - 48;
                                    current = stream.ReadByte();
                                    if (current >= 48 && current <= 57)
                                    {
                                        octal = octal * 8 + (current - 48);
                                        current = stream.ReadByte();
                                        if (current >= 48 && current <= 57)
                                        {
                                            octal = octal * 8 + (current - 48);
                                        }
                                        else if (current != -1)
                                        {
                                            stream.Seek(-1L, SeekOrigin.Current);
                                        }
                                    }
                                    else if (current != -1)
                                    {
                                        stream.Seek(-1L, SeekOrigin.Current);
                                    }
                                    buffer[position++] = (byte)octal;
                                    break;
                                }
                            default:
                                // An unknown escape keeps just the escaped byte, for example "\q"
                                // stores 'q'.
                                buffer[position++] = (byte)current;
                                break;
                        }
                        break;
                    case -1:
                        length = position;
                        position = buffer.Length;
                        break;
                    default:
                        buffer[position++] = (byte)current;
                        break;
                }
            }
            // After a full buffer, the rest of the string is skipped so the next token starts
            // after its matching ')'. An escaped byte is skipped with its backslash.
            while (depth > 0 && current != -1)
            {
                current = stream.ReadByte();
                if (current == 92)
                {
                    stream.ReadByte();
                }
                else if (current == 40)
                {
                    depth++;
                }
                else if (current == 41)
                {
                    depth--;
                }
            }
            return length;
        }

        /// <summary>
        /// Reads a hex string after its opening '&lt;' up to '&gt;' or end of stream. Non-hex bytes
        /// such as whitespace are skipped. An odd final digit is dropped. A buffer that fills
        /// before the '&gt;' keeps the bytes that fit, and the rest up to the '&gt;' is skipped.
        /// </summary>
        internal int ReadHexString(byte[] buffer)
        {
            int position = 0;
            // Stays at buffer.Length only when the loop ends because the buffer is full.
            int length = buffer.Length;
            // haveHighNibble switches on every digit. A digit read while it is false is kept as
            // the pending upper nibble, and the next digit completes the byte. For example "<48
            // 65>" gives 0x48 and then 0x65.
            bool haveHighNibble = false;
            int highNibble = 0;
            while (position < buffer.Length)
            {
                int current = stream.ReadByte();
                switch (current)
                {
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                    case 102:
                        if (haveHighNibble)
                        {
                            // For example, a pending '4' followed by '8' gives 4*16 + 8 = 72.
                            buffer[position] = (byte)(highNibble * 16 + HexDigitValue(current));
                            position++;
                        }
                        else
                        {
                            highNibble = HexDigitValue(current);
                        }
                        haveHighNibble = !haveHighNibble;
                        break;
                    case 62:
                    case -1:
                        {
                            length = position;
                            position = buffer.Length;
                            break;
                        }
                    default:
                        // Any other byte, such as whitespace or a stray letter, is ignored, and
                        // continue returns to the while loop to read the next byte.
                        continue;
                }
            }
            // With an empty buffer, length equals buffer.Length from the start, so the input is
            // skipped up to '>' as if the buffer had filled.
            if (length == buffer.Length)
            {
                int current;
                do
                {
                    current = stream.ReadByte();
                }
                while (current != 62 && current != -1);
            }
            return length;
        }

        /// <summary>
        /// Returns the number of bytes written to buffer, and the token kind through tokenType.
        /// Delimiter tokens write nothing and return 0, and the two error cases return -1.
        /// Whitespace and comments are skipped inside the loop, so a single call returns exactly
        /// one token.
        /// </summary>
        internal int ReadToken(byte[] buffer, out TokenType tokenType)
        {
            int result = 0;
            int current = 0;
            bool reading = true;
            while (reading)
            {
                current = stream.ReadByte();
                switch (current)
                {
                    case 91:
                        tokenType = TokenType.ArrayStart;
                        return result;
                    case 93:
                        tokenType = TokenType.ArrayEnd;
                        return result;
                    case 123:
                        tokenType = TokenType.ProcedureStart;
                        return result;
                    case 125:
                        tokenType = TokenType.ProcedureEnd;
                        return result;
                    // After '<', a second '<' starts a dictionary. Otherwise that byte is pushed
                    // back and the rest is read as a hex string.
                    case 60:
                        current = stream.ReadByte();
                        if (current == 60)
                        {
                            tokenType = TokenType.DictionaryStart;
                            return result;
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                        result = ReadHexString(buffer);
                        tokenType = TokenType.String;
                        return result;
                    case 62:
                        // A lone '>' is an error. The byte after it has already been consumed and
                        // is not pushed back.
                        current = stream.ReadByte();
                        if (current == 62)
                        {
                            tokenType = TokenType.DictionaryEnd;
                            return result;
                        }
                        tokenType = TokenType.Error;
                        reading = false;
                        continue;
                    case 43:
                    case 45:
                    case 46:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        {
                            // The first byte is pushed back so ReadNumber can decide what kind of
                            // number this is.
                            stream.Seek(-1L, SeekOrigin.Current);
                            result = ReadNumber(buffer, out tokenType);
                            return result;
                        }
                    case 37:
                        // Skipping a comment goes back around the loop, so the comment never
                        // becomes a token.
                        SkipComment();
                        break;
                    case 47:
                        // ReadName starts after the '/', so the stored name leaves it out.
                        result = ReadName(buffer);
                        tokenType = TokenType.Name;
                        return result;
                    case 40:
                        // ReadLiteralString starts after the '(' and is passed depth 1 through its
                        // own start value.
                        result = ReadLiteralString(buffer);
                        tokenType = TokenType.String;
                        return result;
                    case 41:
                        // An unmatched ')' gives an Error token and ends the loop.
                        tokenType = TokenType.Error;
                        reading = false;
                        continue;
                    case 0:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                        // Whitespace goes back around the loop to read the first byte of the next
                        // token.
                        SkipWhiteSpace();
                        break;
                    case -1:
                        {
                            tokenType = TokenType.EndOfFile;
                            return result;
                        }
                    default:
                        {
                            // Any other byte starts a bare word: it is pushed back so ReadName
                            // stores it, and GetKeywordType then sorts the word into a specific
                            // keyword or the general Keyword type.
                            stream.Seek(-1L, SeekOrigin.Current);
                            result = ReadName(buffer);
                            tokenType = GetKeywordType(buffer, result);
                            return result;
                        }
                }
            }
            // Only the two error cases leave the loop through reading = false and reach this
            // point, and -1 tells the caller that no token was read.
            tokenType = TokenType.Error;
            return -1;
        }
    }
}
