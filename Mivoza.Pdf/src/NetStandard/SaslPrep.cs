/*
 * Checks and rewrites a password in fixed stages, and throws ArgumentException when a stage finds
 * a character it forbids. Prepare runs every stage on one StringBuilder: a check for unassigned
 * code points, removal of the SaslPrepTables.MappedToNothing characters, replacement of non-ASCII
 * spaces, NfkcNormalizer.Normalize, a check against the prohibited tables, and a left-to-right
 * versus right-to-left check. The private Contains overloads test text against either a flat list
 * of chars or a table of single chars and inclusive pairs, and RemoveAll deletes matches in place.
 * All comparisons are made one UTF-16 char at a time, not one code point at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Has no fields; each Prepare call works only on its own local StringBuilder and the shared
    /// SaslPrepTables arrays.
    /// </summary>
    internal class SaslPrep
    {

        /// <summary>
        /// Prepares a password for encryption. Unassigned characters are rejected, listed
        /// characters are removed, members of SaslPrepTables.NonAsciiSpaces become spaces, then the text
        /// is normalised. After that, prohibited characters and mixed-direction text are rejected.
        /// </summary>
        internal static string Prepare(string password)
        {
            // Null input raises NullReferenceException rather than an ArgumentException, so
            // callers that catch only ArgumentException will not catch it.
            if (password == null)
            {
                throw new NullReferenceException();
            }
            StringBuilder stringBuilder = new StringBuilder(password);
            // This check runs on the raw input, before anything is removed or mapped.
            if (Contains(stringBuilder, SaslPrepTables.UnassignedCodePoints))
            {
                throw new ArgumentException("Password contains unassigned codepoints.");
            }
            // Removal shortens the text, so the later stages see the shorter string.
            RemoveAll(stringBuilder, SaslPrepTables.MappedToNothing);
            // Each member of SaslPrepTables.NonAsciiSpaces becomes a plain space here. The prohibited
            // check below tests the same set again after Normalize, so the order of these
            // steps matters.
            for (int i = 0; i < stringBuilder.Length; i++)
            {
                if (Array.IndexOf(SaslPrepTables.NonAsciiSpaces, stringBuilder[i]) != -1)
                {
                    stringBuilder[i] = ' ';
                }
            }
            // The prohibited and direction checks must run on the output of Normalize, not on
            // the mapped input, since that output is the text that gets returned.
            stringBuilder = new StringBuilder(NfkcNormalizer.Normalize(stringBuilder.ToString()));
            if (Contains(stringBuilder, SaslPrepTables.NonAsciiSpaces) || Contains(stringBuilder, SaslPrepTables.AsciiControlCharacters) || Contains(stringBuilder, SaslPrepTables.NonAsciiControlCharacters) || Contains(stringBuilder, SaslPrepTables.PrivateUse) || Contains(stringBuilder, SaslPrepTables.NonCharacterCodePoints) || Contains(stringBuilder, SaslPrepTables.SurrogateCodes) || Contains(stringBuilder, SaslPrepTables.InappropriateForPlainText) || Contains(stringBuilder, SaslPrepTables.InappropriateForCanonicalRepresentation) || Contains(stringBuilder, SaslPrepTables.ChangeDisplayProperties))
            {
                throw new ArgumentException("Password contains prohibited characters.");
            }
            // Both flags come from the normalised text, so characters added or removed by
            // Normalize count here.
            bool hasRightToLeft = Contains(stringBuilder, SaslPrepTables.RightToLeftCharacters);
            bool hasLeftToRight = Contains(stringBuilder, SaslPrepTables.LeftToRightCharacters);
            if (hasRightToLeft && hasLeftToRight)
            {
                throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
            }
            // Any right-to-left character requires both the first and the last char to be
            // right-to-left. Indexing [0] cannot fail here, because hasRightToLeft is true only
            // for non-empty text. For example, a string whose only right-to-left char is in the
            // middle fails this test.
            if (hasRightToLeft && (!Contains(stringBuilder[0], SaslPrepTables.RightToLeftCharacters) || !Contains(stringBuilder[stringBuilder.Length - 1], SaslPrepTables.RightToLeftCharacters)))
            {
                throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
            }
            // Empty input passes every check and comes back as an empty string.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns true as soon as any char of text equals any listed char. An empty list or empty
        /// text gives false. The work grows with the list length times the text length.
        /// </summary>
        private static bool Contains(StringBuilder text, char[] chars)
        {
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                for (int j = 0; j < text.Length; j++)
                {
                    if (c == text[j])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A one-element entry matches that exact char, and a two-element entry matches the
        /// inclusive range low..high. Entries of any other length are skipped. For example, the
        /// entry {'a','f'} matches "xcz" at 'c'.
        /// </summary>
        private static bool Contains(StringBuilder text, char[][] ranges)
        {
            for (int i = 0; i < ranges.Length; i++)
            {
                char[] range = ranges[i];
                if (range.Length == 1)
                {
                    char c = range[0];
                    for (int j = 0; j < text.Length; j++)
                    {
                        if (c == text[j])
                        {
                            return true;
                        }
                    }
                }
                else if (range.Length == 2)
                {
                    char low = range[0];
                    char high = range[1];
                    for (int k = 0; k < text.Length; k++)
                    {
                        if (low <= text[k] && high >= text[k])
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same entry rule as the StringBuilder overload, but for one char, so Prepare can
        /// test only the first or last position.
        /// </summary>
        private static bool Contains(char value, char[][] ranges)
        {
            for (int i = 0; i < ranges.Length; i++)
            {
                char[] range = ranges[i];
                if (range.Length == 1)
                {
                    if (value == range[0])
                    {
                        return true;
                    }
                }
                else if (range.Length == 2)
                {
                    char low = range[0];
                    char high = range[1];
                    if (low <= value && high >= value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every occurrence of each listed char. After a Remove, j is not advanced, because
        /// the next char has moved into slot j. For example, removing 'a' from "aab" deletes at
        /// index 0 twice and then keeps 'b'.
        /// </summary>
        private static void RemoveAll(StringBuilder text, char[] chars)
        {
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                int j = 0;
                while (j < text.Length)
                {
                    if (c == text[j])
                    {
                        text.Remove(j, 1);
                    }
                    else
                    {
                        j++;
                    }
                }
            }
        }
    }
}
