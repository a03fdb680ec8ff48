/*
 * Converts a string toward Unicode NFKC form in three passes over one StringBuilder. First, each
 * char is replaced by its Hangul or table-driven compatibility decomposition. Next, runs of
 * combining marks are reordered by combining class. Last, starters and following marks are
 * recomposed by Hangul arithmetic or the canonical composition tables. The sort must finish before
 * composition, since composition reads neighbouring classes from the same buffer. Class and
 * composition lookups are two-stage page tables keyed on the high and low byte of each UTF-16
 * char.
 */
namespace Mivoza.Pdf.NetStandard
{
    class NfkcNormalizer
    {

        /// <summary>
        /// 21 vowels times 28 trailing forms (counting none), so one leading consonant spans 588
        /// consecutive syllables.
        /// </summary>
        static readonly int SyllablesPerLeadingConsonant = 588;

        /// <summary>
        /// 19 leading consonants times 588 gives 11172 precomposed syllables from U+AC00; both
        /// Hangul routines use it as the upper bound.
        /// </summary>
        static readonly int HangulSyllableCount = 19 * SyllablesPerLeadingConsonant;

        /// <summary>
        /// Returns a new string and only reads the input; empty input yields an empty string, and
        /// null throws at text.Length.
        /// </summary>
        internal static string Normalize(string text)
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();

            char current;
            int index;
            int previousClass;
            int decompositionIndex;
            int starterIndex;

            index = 0;
            previousClass = 0;
            starterIndex = 0;

            while (index < text.Length)
            {
                current = text[index];

                // This range runs past the last syllable; DecomposeHangul returns any code point
                // beyond the block unchanged.
                if ((current >= '가') && (current <= 0xD7AF))
                {
                    buffer.Append(DecomposeHangul(current));
                }
                else
                {
                    // -1 means no compatibility mapping, so the char is copied as is; otherwise
                    // the result indexes CompatibilityDecompositions.Values and that whole string
                    // is appended.
                    decompositionIndex = FindCompatibilityDecomposition(current);

                    if (decompositionIndex == -1)
                    {
                        buffer.Append(current);
                    }
                    else
                    {
                        buffer.Append(CompatibilityDecompositions.Values[decompositionIndex]);
                    }
                }

                index++;
            }

            // Canonical ordering has to come first, because the blocking check below compares the
            // classes of adjacent characters.
            SortCombiningMarks(buffer);

            index = 0;

            while (index < buffer.Length)
            {
                current = buffer[index];

                int currentClass = GetCombiningClass(current);

                if (index > 0)
                {
                    // A mark may join the last starter only if the previous character is a starter
                    // or has a class different from this one.
                    if ((previousClass == 0) || (previousClass != currentClass))
                    {
                        // starterIndex always points at the most recent character of class 0, the
                        // starter that marks combine into.
                        int composite = Compose(buffer[starterIndex], buffer[index]);

                        if (composite != -1)
                        {
                            // On success the starter is overwritten and the mark removed, so the
                            // buffer shrinks by one; index steps back so scanning resumes at the
                            // character that moved into the freed slot.
                            buffer[starterIndex] = (char)composite;
                            buffer.Remove(index, 1);

                            // If the mark sat directly after its starter, the next character now
                            // follows the composite itself and is treated as following a starter.
                            // E.g. e then U+0301 becomes one char and the scan continues right
                            // after it.
                            if (--index == starterIndex)
                            {
                                previousClass = 0;

                                index++;

                                continue;
                            }

                            previousClass = GetCombiningClass(buffer[index - 1]);

                            index++;

                            continue;
                        }
                    }
                }

                // Starters move starterIndex forward so later marks compose with them; it begins
                // at 0 whatever the first character's class.
                if (currentClass == 0)
                {
                    starterIndex = index;
                }

                previousClass = currentClass;

                index++;
            }

            return (buffer.ToString());
        }

        /// <summary>
        /// Binary search over CompatibilityDecompositionIndex.Pairs, a flat array of key/value
        /// pairs sorted by key; high counts pairs, so middle*2 is a key slot and middle*2+1 its
        /// value. It gives -1 once the window narrows to one unmatched pair.
        /// </summary>
        static int FindCompatibilityDecomposition(char c)
        {
            int low, high, middle;

            low = 0;
            high = CompatibilityDecompositionIndex.Pairs.Length / 2;

            while (true)
            {
                middle = (low + high) / 2;

                int key = CompatibilityDecompositionIndex.Pairs[middle * 2];

                if (c == key)
                {
                    return CompatibilityDecompositionIndex.Pairs[(middle * 2) + 1];
                }
                else
                {
                    if (middle == low)
                    {
                        return -1;
                    }

                    if (c > key)
                    {
                        low = middle;
                    }
                    else
                    {
                        high = middle;
                    }
                }
            }
        }

        /// <summary>
        /// The high byte selects a row of Ranks through PageRows and the low byte a column; e.g.
        /// U+0301 uses page 0x03, column 0x01. A page mapped to -1 has class 0 for all its chars.
        /// </summary>
        static int GetCombiningClass(char c)
        {
            int highByte, lowByte, row;

            highByte = c >> 8;
            lowByte = c & 0xFF;

            row = CombiningClassRanks.PageRows[highByte];

            if (row > -1)
            {
                return (CombiningClassRanks.Ranks[row, lowByte]);
            }

            return (0);
        }

        /// <summary>
        /// Repeats passes until one makes no swap. A non-starter whose class is below its
        /// predecessor's is moved left past each character of higher class, stopping at a starter
        /// or a lower-or-equal class. E.g. a, U+0301 (230), U+0323 (220) becomes a, U+0323, U+0301.
        /// </summary>
        static void SortCombiningMarks(System.Text.StringBuilder text)
        {
            bool sorted;

            sorted = false;

            while (sorted == false)
            {
                sorted = true;

                int previousClass = 0;

                if (text.Length > 0)
                {
                    previousClass = GetCombiningClass(text[0]);
                }

                for (int i = 0; i < (text.Length - 1); ++i)
                {
                    int currentClass = GetCombiningClass(text[i + 1]);

                    if ((currentClass != 0) && (previousClass > currentClass))
                    {
                        for (int j = (i + 1); j > 0; --j)
                        {
                            if (GetCombiningClass(text[j - 1]) <= currentClass)
                            {
                                break;
                            }

                            char swapped = text[j];

                            text[j] = text[j - 1];
                            text[j - 1] = swapped;

                            sorted = false;
                        }

                        // After the move, slot i+1 holds the character that was at i, so its
                        // class, previousClass, is carried into the next comparison.
                        currentClass = previousClass;
                    }

                    previousClass = currentClass;
                }
            }
        }

        /// <summary>
        /// Same two-stage page lookup as GetCombiningClass; -1 means the character takes part in no
        /// table composition.
        /// </summary>
        static int GetCompositionIndex(char c)
        {
            int highByte, row, lowByte;
            highByte = c >> 8;
            // Chars on pages beyond the table play no part in composition, and this check keeps
            // the PageRows index in range.
            if (highByte >= CanonicalCompositions.PageRows.Length)
            {
                return -1;
            }
            row = CanonicalCompositions.PageRows[highByte];
            if (row == -1)
            {
                return -1;
            }
            lowByte = c & 0xFF;
            return (CanonicalCompositions.Indexes[row, lowByte]);
        }

        /// <summary>
        /// Algorithmic Hangul composition is tried first, then the tables. Indexes below
        /// SecondsStart are first characters of pairs. Indexes up to SingleFirstsStart are second
        /// characters of pairs. Indexes up to SingleSecondsStart are firsts with a single partner. Indexes
        /// from SingleSecondsStart on are seconds with a single partner.
        /// </summary>
        static int Compose(char first, char second)
        {
            int hangul = ComposeHangul(first, second);
            if (hangul != -1)
            {
                return hangul;
            }
            int firstIndex = GetCompositionIndex(first);
            // A first with exactly one partner is settled here: a mismatched second returns -1
            // without reaching the pair tables.
            if (firstIndex >= CanonicalCompositions.SingleFirstsStart && firstIndex < CanonicalCompositions.SingleSecondsStart)
            {
                if (second == CanonicalCompositions.SingleFirsts[firstIndex - CanonicalCompositions.SingleFirstsStart, 0])
                {
                    return CanonicalCompositions.SingleFirsts[firstIndex - CanonicalCompositions.SingleFirstsStart, 1];
                }
                return -1;
            }
            int secondIndex = GetCompositionIndex(second);
            if (secondIndex >= CanonicalCompositions.SingleSecondsStart)
            {
                if (first == CanonicalCompositions.SingleSeconds[secondIndex - CanonicalCompositions.SingleSecondsStart, 0])
                {
                    return CanonicalCompositions.SingleSeconds[secondIndex - CanonicalCompositions.SingleSecondsStart, 1];
                }
                return -1;
            }
            // General case: both characters must lie in their pair ranges; Composites[firstIndex]
            // is a row indexed by the second's offset, may be shorter than the full range, and
            // holds '\0' where a pair has no composite.
            if (
            firstIndex >= 0 && firstIndex < CanonicalCompositions.SecondsStart
            && secondIndex >= CanonicalCompositions.SecondsStart && secondIndex < CanonicalCompositions.SingleFirstsStart
            )
            {
                char[] composites = CanonicalCompositions.Composites[firstIndex];
                int secondOffset = secondIndex - CanonicalCompositions.SecondsStart;
                if (secondOffset < composites.Length)
                {
                    char composite = composites[secondOffset];
                    if (composite != '\0')
                    {
                        return composite;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Splits a precomposed syllable into conjoining jamo. E.g. U+AC01: offset 1 gives leading
        /// U+1100, vowel U+1161 + 1/28 = U+1161, trailing U+11A7 + 1 = U+11A8; trailing equal to
        /// U+11A7 means no final consonant, so only two jamo are emitted.
        /// </summary>
        static string DecomposeHangul(char syllable)
        {
            int offset, leading, vowel, trailing;

            offset = syllable - 0xAC00;

            if (offset < 0 || offset >= (HangulSyllableCount))
            {
                return syllable.ToString();
            }

            System.Text.StringBuilder result = new System.Text.StringBuilder();

            leading = 0x1100 + (offset / SyllablesPerLeadingConsonant);
            vowel = 0x1161 + ((offset % SyllablesPerLeadingConsonant) / 28);
            trailing = 0x11A7 + (offset % 28);

            result.Append((char)leading);
            result.Append((char)vowel);
            if (trailing != 0x11A7)
            {
                result.Append((char)trailing);
            }

            return result.ToString();
        }

        /// <summary>
        /// Leading consonant plus vowel yields an LV syllable, and an LV syllable (offset a
        /// multiple of 28) plus trailing consonant adds the trailing index. E.g. U+1100 and U+1161
        /// give U+AC00 + (0*21 + 0)*28 = U+AC00, then U+AC00 and U+11A8 give U+AC01.
        /// </summary>
        static int ComposeHangul(char first, char second)
        {
            int leadingIndex = first - 0x1100;
            if (0 <= leadingIndex && leadingIndex < 0x13)
            {
                int vowelIndex = second - 0x1161;
                if (0 <= vowelIndex && vowelIndex < 0x15)
                {
                    return 0xAC00 + (leadingIndex * 0x15 + vowelIndex) * 0x1C;
                }
            }

            int syllableOffset = first - 0xAC00;
            if (0 <= syllableOffset && syllableOffset < (HangulSyllableCount) && (syllableOffset % 0x1C == 0))
            {
                int trailingIndex = second - 0x11A7;
                if (0 <= trailingIndex && trailingIndex <= 0x1C)
                {
                    return first + trailingIndex;
                }
            }

            return -1;
        }
    }
}
