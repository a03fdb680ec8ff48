/*
 * Derives Unicode normalization tables for the Basic Multilingual Plane by probing the runtime's
 * string.Normalize one character at a time. Each table class fills its readonly fields in its
 * static constructor, so the probing runs once, on first use of that class. UnicodeTableBuilder
 * supplies the character range and an exception-tolerant Normalize that all three builders share.
 * Decompositions are found by comparing a character with its NFKD form, combining classes by
 * watching how canonical reordering moves a character around known marks, and compositions by
 * splitting NFD forms and checking that NFC rebuilds them. Touching either of the two
 * decomposition classes fills both Pairs and Values.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Builds, from the runtime's Unicode normalization data, the BMP tables that NfkcNormalizer
    /// (NFKC) reads: compatibility decompositions, combining-class ranks and canonical compositions.
    /// </summary>
    internal static class UnicodeTableBuilder
    {
        /// <summary>
        /// Returns the text unchanged when the runtime rejects it, so a rejected character counts
        /// as having no decomposition and as never reordering in the probes below.
        /// </summary>
        internal static string Normalize(string text, NormalizationForm form)
        {
            try
            {
                return text.Normalize(form);
            }
            catch (ArgumentException)
            {
                return text;
            }
        }

        /// <summary>
        /// Yields characters in ascending order, which keeps the decomposition pairs sorted and
        /// fixes the order in which first characters are numbered.
        /// </summary>
        internal static IEnumerable<char> Characters()
        {
            for (int c = 0; c <= 0xFFFF; c++)
            {
                // Skips surrogate code units, which cannot stand alone, and the precomposed Hangul
                // syllables U+AC00 to U+D7A3.
                if (!char.IsSurrogate((char)c) && (c < 0xAC00 || c > 0xD7A3))
                {
                    yield return (char)c;
                }
            }
        }
    }

    /// <summary>
    /// Sorted pairs (character, index into CompatibilityDecompositions.Values) of the characters that have a
    /// compatibility decomposition; a sentinel pair ends the list.
    /// </summary>
    internal static class CompatibilityDecompositionIndex
    {
        /// <summary>
        /// Even slots hold a character and odd slots its index into
        /// CompatibilityDecompositions.Values; U+00A0 is the first character whose NFKD differs, so
        /// Pairs starts 0xA0, 0.
        /// </summary>
        internal static readonly int[] Pairs;

        static CompatibilityDecompositionIndex()
        {
            List<int> pairs = new List<int>();
            List<string> decompositions = new List<string>();
            foreach (char c in UnicodeTableBuilder.Characters())
            {
                string text = c.ToString();
                string decomposed = UnicodeTableBuilder.Normalize(text, NormalizationForm.FormKD);
                // Only characters whose NFKD form differs from themselves are kept; the
                // decomposition may be several characters long.
                if (decomposed != text)
                {
                    pairs.Add(c);
                    pairs.Add(decompositions.Count);
                    decompositions.Add(decomposed);
                }
            }
            // The sentinel is larger than every real entry, which all arrive in ascending order,
            // so a search ends at it.
            pairs.Add(0xFFFF);
            pairs.Add(-1);
            Pairs = pairs.ToArray();
            CompatibilityDecompositions.Values = decompositions.ToArray();
        }
    }

    /// <summary>
    /// The compatibility decompositions indexed from CompatibilityDecompositionIndex.
    /// </summary>
    internal static class CompatibilityDecompositions
    {
        internal static string[] Values;

        static CompatibilityDecompositions()
        {
            // Forces the index's static constructor to run, since Values is assigned only there;
            // reading Values first therefore still finds it filled.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CompatibilityDecompositionIndex).TypeHandle);
        }
    }

    /// <summary>
    /// Canonical combining classes as ranks (same order and equality as the Unicode classes; 0 for
    /// starters): PageRows maps the high byte to a row of Ranks or -1.
    /// </summary>
    internal static class CombiningClassRanks
    {
        /// <summary>
        /// Field initializers run before the static constructor, so PageRows exists when it is
        /// filled below.
        /// </summary>
        internal static readonly int[] PageRows = new int[256];
        internal static readonly int[,] Ranks;

        static CombiningClassRanks()
        {
            List<char> marks = new List<char>();
            foreach (char c in UnicodeTableBuilder.Characters())
            {
                string text = c.ToString();
                // Only characters without a canonical decomposition are ranked; one that
                // decomposes is left at 0 in the table.
                if (UnicodeTableBuilder.Normalize(text, NormalizationForm.FormD) == text && IsNonStarter(c))
                {
                    marks.Add(c);
                }
            }
            // Sorts by combining class, ascending, with reordering as the only witness of order.
            marks.Sort(Compare);

            Dictionary<char, int> rank = new Dictionary<char, int>();
            int current = 0;
            for (int i = 0; i < marks.Count; i++)
            {
                // Equal neighbours share a rank and each new class raises it by one, so ranks
                // start at 1; for example U+0316 (class 220) gets a lower rank than U+0301 (class
                // 230), and starters on a page that has a row keep the default 0.
                if (i == 0 || Compare(marks[i - 1], marks[i]) != 0)
                {
                    current++;
                }
                rank[marks[i]] = current;
            }

            for (int i = 0; i < 256; i++)
            {
                PageRows[i] = -1;
            }
            List<int> rows = new List<int>();
            foreach (char c in rank.Keys)
            {
                // A row is created for each high byte that holds at least one ranked character, in
                // the order the dictionary yields them.
                if (PageRows[c >> 8] < 0)
                {
                    PageRows[c >> 8] = rows.Count;
                    rows.Add(c >> 8);
                }
            }
            Ranks = new int[rows.Count, 256];
            foreach (KeyValuePair<char, int> entry in rank)
            {
                Ranks[PageRows[entry.Key >> 8], entry.Key & 0xFF] = entry.Value;
            }
        }

        /// <summary>
        /// A character with a non-zero class reorders around U+0316 (class 220) or U+0301 (class 230).
        /// </summary>
        private static bool IsNonStarter(char c)
        {
            // Reordering moves c in front of U+0301 only if its class is 1 to 229, and moves
            // U+0316 in front of c only if its class is above 220, so together the probes cover
            // every non-zero class; a result whose length is not 3 is not accepted.
            string after = UnicodeTableBuilder.Normalize(" \u0301" + c, NormalizationForm.FormD);
            string before = UnicodeTableBuilder.Normalize(" " + c + "\u0316", NormalizationForm.FormD);
            return (after.Length == 3 && after[1] == c) || (before.Length == 3 && before[2] == c);
        }

        private static int Compare(char a, char b)
        {
            if (a == b)
            {
                return 0;
            }
            // If normalizing space, a, b puts b right after the space, b has the lower class and a
            // sorts after it; the reverse probe gives -1, and no movement either way means equal
            // classes.
            if (UnicodeTableBuilder.Normalize(" " + a + b, NormalizationForm.FormD)[1] == b)
            {
                return 1;
            }
            if (UnicodeTableBuilder.Normalize(" " + b + a, NormalizationForm.FormD)[1] == a)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Canonical compositions (primary composites) of two BMP characters. PageRows maps the
    /// high byte to a row of Indexes, which gives each character its index: first
    /// characters in [0, SecondsStart), second characters in [SecondsStart, SingleFirstsStart); Composites
    /// holds, per first character, the composite for each second character ('\0' when none).
    /// </summary>
    internal static class CanonicalCompositions
    {
        internal static readonly int[] PageRows = new int[256];
        internal static readonly int[,] Indexes;
        internal static readonly int SecondsStart;
        internal static readonly int SingleFirstsStart;
        internal static readonly int SingleSecondsStart;
        internal static readonly char[][] Composites;
        /// <summary>
        /// Both single tables stay empty, so SingleFirstsStart equals SingleSecondsStart and those
        /// ranges hold no characters.
        /// </summary>
        internal static readonly char[,] SingleFirsts = new char[0, 2];
        internal static readonly char[,] SingleSeconds = new char[0, 2];

        static CanonicalCompositions()
        {
            Dictionary<char, int> firsts = new Dictionary<char, int>();
            Dictionary<char, int> seconds = new Dictionary<char, int>();
            List<char[]> pairs = new List<char[]>();
            foreach (char c in UnicodeTableBuilder.Characters())
            {
                string text = c.ToString();
                string decomposed = UnicodeTableBuilder.Normalize(text, NormalizationForm.FormD);
                // Skips characters that do not decompose canonically and those NFC does not give
                // back, such as composition exclusions and singletons.
                if (decomposed.Length < 2 || UnicodeTableBuilder.Normalize(text, NormalizationForm.FormC) != text)
                {
                    continue;
                }
                // The first part is the NFC of all but the last decomposed character, so a
                // composite built in steps pairs with the composite beneath it: U+01D5 decomposes
                // to U, U+0308, U+0304 and pairs as U+00DC with U+0304.
                string first = UnicodeTableBuilder.Normalize(decomposed.Substring(0, decomposed.Length - 1), NormalizationForm.FormC);
                char second = decomposed[decomposed.Length - 1];
                // Kept only when the first part is one BMP character and composing the pair gives
                // back the character itself.
                if (first.Length == 1 && !char.IsSurrogate(first[0]) && UnicodeTableBuilder.Normalize(first + second, NormalizationForm.FormC) == text)
                {
                    pairs.Add(new[] { first[0], second, c });
                    if (!firsts.ContainsKey(first[0]))
                    {
                        // First characters are numbered in the order their first composite
                        // appears.
                        firsts[first[0]] = firsts.Count;
                    }
                }
            }
            foreach (char[] pair in pairs)
            {
                // A character is indexed once; one that is also a first character keeps that role.
                if (!firsts.ContainsKey(pair[1]) && !seconds.ContainsKey(pair[1]))
                {
                    seconds[pair[1]] = seconds.Count;
                }
            }

            // The index ranges are laid end to end: first characters from 0, second characters
            // from SecondsStart.
            SecondsStart = firsts.Count;
            SingleFirstsStart = SecondsStart + seconds.Count;
            SingleSecondsStart = SingleFirstsStart;
            Composites = new char[firsts.Count][];
            for (int i = 0; i < Composites.Length; i++)
            {
                Composites[i] = new char[seconds.Count];
            }
            // Only pairs whose second character received a second index fill a cell; every other
            // cell stays '\0'.
            foreach (char[] pair in pairs)
            {
                int index;
                if (seconds.TryGetValue(pair[1], out index))
                {
                    Composites[firsts[pair[0]]][index] = pair[2];
                }
            }

            for (int i = 0; i < 256; i++)
            {
                PageRows[i] = -1;
            }
            List<int> rows = new List<int>();
            Dictionary<char, int> all = new Dictionary<char, int>();
            foreach (KeyValuePair<char, int> entry in firsts)
            {
                all[entry.Key] = entry.Value;
            }
            foreach (KeyValuePair<char, int> entry in seconds)
            {
                // Second indexes are offset by SecondsStart so one lookup tells the two roles
                // apart.
                all[entry.Key] = SecondsStart + entry.Value;
            }
            foreach (char c in all.Keys)
            {
                if (PageRows[c >> 8] < 0)
                {
                    PageRows[c >> 8] = rows.Count;
                    rows.Add(c >> 8);
                }
            }
            Indexes = new int[rows.Count, 256];
            for (int row = 0; row < rows.Count; row++)
            {
                for (int low = 0; low < 256; low++)
                {
                    // A character on a page that has a row but plays no role in any composition
                    // reads -1.
                    Indexes[row, low] = -1;
                }
            }
            foreach (KeyValuePair<char, int> entry in all)
            {
                Indexes[PageRows[entry.Key >> 8], entry.Key & 0xFF] = entry.Value;
            }
        }
    }
}
