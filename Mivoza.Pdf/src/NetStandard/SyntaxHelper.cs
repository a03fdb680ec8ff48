using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Byte search and compare, PDF white-space test, and escaping of PDF names (#xx).
    /// </summary>
    internal static class SyntaxHelper
    {
        /// <summary>
        /// Index of the first occurrence of the pattern in the buffer at or after the start, or -1.
        /// </summary>
        internal static int IndexOf(byte[] buffer, int start, byte[] pattern)
        {
            for (int i = start; i <= buffer.Length - pattern.Length; i++)
            {
                if (BytesEqual(buffer, i, pattern, 0, pattern.Length))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when the two ranges hold the same bytes.
        /// </summary>
        internal static bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            if (firstOffset + count > first.Length || secondOffset + count > second.Length)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// PDF white-space: NUL, TAB, LF, FF, CR and SPACE.
        /// </summary>
        internal static bool IsWhiteSpace(int value)
        {
            return value == 0 || value == 9 || value == 10 || value == 12 || value == 13 || value == 32;
        }

        /// <summary>
        /// Escapes a name; the leading slash, when present, is kept as it is.
        /// </summary>
        internal static string EscapeName(string name, bool hasLeadingSlash)
        {
            StringBuilder result = new StringBuilder(name.Length + 1);
            int start = 0;
            if (hasLeadingSlash)
            {
                result.Append('/');
                start = 1;
            }
            for (int i = start; i < name.Length; i++)
            {
                char c = name[i];
                if (c < 33 || c > 126 || c == '#' || "()<>[]{}/%".IndexOf(c) >= 0)
                {
                    byte[] bytes = c > 255 ? Encoding.UTF8.GetBytes(c.ToString()) : new byte[] { (byte)c };
                    foreach (byte b in bytes)
                    {
                        result.Append('#').Append(b.ToString("X2"));
                    }
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Escapes a name given without its leading slash.
        /// </summary>
        internal static string EscapeName(string name)
        {
            return EscapeName(name, false);
        }

        /// <summary>
        /// Resolves #xx escapes in a name.
        /// </summary>
        internal static string UnescapeName(string name)
        {
            if (name == null || name.IndexOf('#') < 0)
            {
                return name;
            }
            StringBuilder result = new StringBuilder(name.Length);
            for (int i = 0; i < name.Length; i++)
            {
                int value;
                if (name[i] == '#' && i + 2 < name.Length && int.TryParse(name.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    result.Append((char)value);
                    i += 2;
                }
                else
                {
                    result.Append(name[i]);
                }
            }
            return result.ToString();
        }
    }
}
