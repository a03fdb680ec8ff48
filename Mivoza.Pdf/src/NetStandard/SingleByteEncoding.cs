/*
 * Single-byte encoding built on two parallel tables. A character's position in characters selects
 * its byte in byteCodes, and the reverse lookup searches byteCodes for a byte. Encoding falls back
 * to the raw character value or a space instead of failing, so CanEncode is the check for exact
 * coverage. AddDifference rewrites characters in place, which changes every later lookup on the
 * same instance.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Single-byte table. characters[i] is the character for byte byteCodes[i]. Derived
    /// constructors must fill both with 256 entries so positions line up.
    /// </summary>
    internal class SingleByteEncoding : PdfEncoding
    {
        #region variables

        protected string characters;
        protected byte[] byteCodes;

        #endregion

        #region constructors

        internal SingleByteEncoding()
        {
            byteCodes = new byte[256];
        }

        #endregion

        #region methods

        internal override void AddDifference(int code, string text)
        {
            // code is cast to byte, so 300 acts as 44. Passing one character keeps characters the
            // same length. Longer text would shift every later position away from byteCodes.
            var index = Array.IndexOf<byte>(byteCodes, (byte)code);
            if (index != -1)
            {
                var before = characters.Substring(0, index);
                var after = characters.Substring(index + 1);
                characters = before + text + after;
            }
        }

        /// <summary>
        /// Returns the position in characters, which equals the byte code only when byteCodes is
        /// the identity. After a difference, a character can occur twice, and IndexOf returns the
        /// earlier position.
        /// </summary>
        internal override int GetCode(char ch)
        {
            return characters.IndexOf(ch);
        }

        internal override char[] GetChars(int code)
        {
            // code is cast to byte first, so 300 looks up 44.
            var index = Array.IndexOf<byte>(byteCodes, (byte)code);
            return new char[] { characters[index] };
        }

        internal override byte[] GetBytes(string text)
        {
            if (text == null)
            {
                return null;
            }
            var bytes = new byte[text.Length];
            for (int index = 0; index < text.Length; index++)
            {
                var position = characters.IndexOf(text[index]);
                // A character missing from the table is written as its own value when it is 255 or
                // lower, and as 32 (space) otherwise. For example, U+4E2D becomes 32.
                bytes[index] = position >= 0 ? byteCodes[position] : (text[index] <= 255 ? (byte)text[index] : (byte)32);
            }
            return bytes;
        }

        internal override int GetBytes(string text, byte[] buffer)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            // Output is cut to the shorter of text and buffer, and the return value is the count
            // actually written.
            var length = Math.Min(text.Length, buffer.Length);
            for (int index = 0; index < length; index++)
            {
                var position = characters.IndexOf(text[index]);
                buffer[index] = position >= 0 ? byteCodes[position] : (text[index] <= 255 ? (byte)text[index] : (byte)32);
            }
            return length;
        }

        internal override string GetString(byte[] data, int offset, int count)
        {
            if (data == null)
            {
                return null;
            }
            // offset and offset + count must lie inside data. Each byte is mapped back through
            // byteCodes to its character.
            var chArray = new char[count];
            for (int index = offset; index < offset + count; index++)
            {
                var position = Array.IndexOf<byte>(byteCodes, data[index]);
                chArray[index - offset] = characters[position];
            }
            return new string(chArray);
        }

        /// <summary>
        /// Null text counts as encodable. A single character missing from characters gives false.
        /// </summary>
        internal override bool CanEncode(string text)
        {
            if (text != null)
            {
                for (int index = 0; index < text.Length; index++)
                {
                    if (characters.IndexOf(text[index]) == -1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
