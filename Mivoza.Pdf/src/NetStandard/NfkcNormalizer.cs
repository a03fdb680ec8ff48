namespace Mivoza.Pdf.NetStandard
{
    class NfkcNormalizer
    {

        /// <summary>
        /// Number of syllables sharing one leading consonant: 21 vowels times 28 trailing slots, so
        /// 588.
        /// </summary>
        static readonly int generatorPosition = 588;

        /// <summary>
        /// 19 leading consonants times 588 gives 11172, the size of the precomposed Hangul syllable
        /// block starting at 0xAC00.
        /// </summary>
        static readonly int optionsHeader = 19 * generatorPosition;

        /// <summary>
        /// Decomposes every character, sorts combining marks into canonical order, then recomposes
        /// from left to right.
        /// </summary>
        internal static string Normalize(string rootCancel)
        {
            System.Text.StringBuilder CFirst = new System.Text.StringBuilder();

            char CFourthA;
            int CFourth;
            int CFifth;
            int CTenth;
            int CEightA;

            CFourth = 0;
            CFifth = 0;
            CEightA = 0;

            while (CFourth < rootCancel.Length)
            {
                CFourthA = rootCancel[CFourth];

                // This range runs past the last syllable; BatchBuildFile returns any code point
                // beyond the block unchanged.
                if ((CFourthA >= '가') && (CFourthA <= 0xD7AF))
                {
                    CFirst.Append(BatchBuildFile(CFourthA));
                }
                else
                {
                    // A -1 result means the character has no decomposition entry and is copied
                    // through unchanged.
                    CTenth = CloneProject(CFourthA);

                    if (CTenth == -1)
                    {
                        CFirst.Append(CFourthA);
                    }
                    else
                    {
                        CFirst.Append(CompatibilityDecompositions.rootCancel[CTenth]);
                    }
                }

                CFourth++;
            }

            // Marks must be in canonical order before composing, or equal text could compose
            // differently.
            ReplaceResource(CFirst);

            CFourth = 0;

            while (CFourth < CFirst.Length)
            {
                CFourthA = CFirst[CFourth];

                int CFive = PrintCommand(CFourthA);

                if (CFourth > 0)
                {
                    // Composition is tried only when the previous character's class is 0 or
                    // differs from the current one, so an equal-class mark in between blocks it.
                    if ((CFifth == 0) || (CFifth != CFive))
                    {
                        // CEightA always points at the most recent character of class 0, the
                        // starter that marks combine into.
                        int CTwentythree = OpenRegistry(CFirst[CEightA], CFirst[CFourth]);

                        if (CTwentythree != -1)
                        {
                            CFirst[CEightA] = (char)CTwentythree;
                            CFirst.Remove(CFourth, 1);

                            // After removing the merged character, step back; if that lands on the
                            // starter itself, nothing lies between them and the previous class
                            // resets to 0.
                            if (--CFourth == CEightA)
                            {
                                CFifth = 0;

                                CFourth++;

                                continue;
                            }

                            CFifth = PrintCommand(CFirst[CFourth - 1]);

                            CFourth++;

                            continue;
                        }
                    }
                }

                // Only a class 0 character can become the new starter.
                if (CFive == 0)
                {
                    CEightA = CFourth;
                }

                CFifth = CFive;

                CFourth++;
            }

            return (CFirst.ToString());
        }

        /// <summary>
        /// Binary search over a flat table of (key, value) pairs sorted by key; returns -1 once the
        /// search range stops shrinking.
        /// </summary>
        static int CloneProject(char rootCancel)
        {
            int CFirst, CSecond, CThird;

            CFirst = 0;
            CSecond = CompatibilityDecompositionIndex.rootCancel.Length / 2;

            while (true)
            {
                CThird = (CFirst + CSecond) / 2;

                int CFourth = CompatibilityDecompositionIndex.rootCancel[CThird * 2];

                if (rootCancel == CFourth)
                {
                    return CompatibilityDecompositionIndex.rootCancel[(CThird * 2) + 1];
                }
                else
                {
                    if (CThird == CFirst)
                    {
                        return -1;
                    }

                    if (rootCancel > CFourth)
                    {
                        CFirst = CThird;
                    }
                    else
                    {
                        CSecond = CThird;
                    }
                }
            }
        }

        /// <summary>
        /// Two-stage lookup: the high byte selects a page and the low byte indexes into it. A page
        /// index of -1 means every character on that page has class 0.
        /// </summary>
        static int PrintCommand(char rootCancel)
        {
            int CFirst, CSecond, CThird;

            CFirst = rootCancel >> 8;
            CSecond = rootCancel & 0xFF;

            CThird = CombiningClassRanks.userDataSet[CFirst];

            if (CThird > -1)
            {
                return (CombiningClassRanks.rootCancel[CThird, CSecond]);
            }

            return (0);
        }

        /// <summary>
        /// Repeats passes until one makes no swap. A mark moves left only past characters of
        /// strictly higher class, so equal classes keep their order.
        /// </summary>
        static void ReplaceResource(System.Text.StringBuilder rootCancel)
        {
            bool CSecond;

            CSecond = false;

            while (CSecond == false)
            {
                CSecond = true;

                int CFirstA = 0;

                if (rootCancel.Length > 0)
                {
                    CFirstA = PrintCommand(rootCancel[0]);
                }

                for (int CThird = 0; CThird < (rootCancel.Length - 1); ++CThird)
                {
                    int CFourth = PrintCommand(rootCancel[CThird + 1]);

                    if ((CFourth != 0) && (CFirstA > CFourth))
                    {
                        for (int CFifth = (CThird + 1); CFifth > 0; --CFifth)
                        {
                            // Stops at a lower or equal class, or at a starter, since class 0 is
                            // never greater.
                            if (PrintCommand(rootCancel[CFifth - 1]) <= CFourth)
                            {
                                break;
                            }

                            char CFirstC = rootCancel[CFifth];

                            rootCancel[CFifth] = rootCancel[CFifth - 1];
                            rootCancel[CFifth - 1] = CFirstC;

                            CSecond = false;
                        }

                        // The previous slot now holds the larger class that was moved right.
                        CFourth = CFirstA;
                    }

                    CFirstA = CFourth;
                }
            }
        }

        /// <summary>
        /// Same two-stage page lookup as PrintCommand; -1 means the character takes part in no
        /// table composition.
        /// </summary>
        static int UncheckStore(char rootCancel)
        {
            int CFirst, CSecond, CThird;
            CFirst = rootCancel >> 8;
            if (CFirst >= CanonicalCompositions.currentSyncObject.Length)
            {
                return -1;
            }
            CSecond = CanonicalCompositions.currentSyncObject[CFirst];
            if (CSecond == -1)
            {
                return -1;
            }
            CThird = rootCancel & 0xFF;
            return (CanonicalCompositions.generatorPosition[CSecond, CThird]);
        }

        /// <summary>
        /// Algorithmic Hangul composition is tried first, then the tables. Indexes below
        /// variableSet are first characters of pairs. Indexes up to lockInstance are second
        /// characters of pairs. Indexes up to fontSet are firsts with a single partner. Indexes
        /// from fontSet on are seconds with a single partner.
        /// </summary>
        static int OpenRegistry(char rootCancel, char userDataSet)
        {
            int CFirst = EditActivator(rootCancel, userDataSet);
            if (CFirst != -1)
            {
                return CFirst;
            }
            int CSecond = UncheckStore(rootCancel);
            if (CSecond >= CanonicalCompositions.lockInstance && CSecond < CanonicalCompositions.fontSet)
            {
                if (userDataSet == CanonicalCompositions.userDataSet[CSecond - CanonicalCompositions.lockInstance, 0])
                {
                    return CanonicalCompositions.userDataSet[CSecond - CanonicalCompositions.lockInstance, 1];
                }
                return -1;
            }
            int CThird = UncheckStore(userDataSet);
            if (CThird >= CanonicalCompositions.fontSet)
            {
                if (rootCancel == CanonicalCompositions.outputCount[CThird - CanonicalCompositions.fontSet, 0])
                {
                    return CanonicalCompositions.outputCount[CThird - CanonicalCompositions.fontSet, 1];
                }
                return -1;
            }
            if (
            CSecond >= 0 && CSecond < CanonicalCompositions.variableSet
            && CThird >= CanonicalCompositions.variableSet && CThird < CanonicalCompositions.lockInstance
            )
            {
                char[] CFifth = CanonicalCompositions.rootCancel[CSecond];
                int CSixth = CThird - CanonicalCompositions.variableSet;
                if (CSixth < CFifth.Length)
                {
                    char CSeventh = CFifth[CSixth];
                    // A zero entry means this pair does not compose.
                    if (CSeventh != '\0')
                    {
                        return CSeventh;
                    }
                }
            }

            return -1;
        }

        static string BatchBuildFile(char rootCancel)
        {
            int CFirst, CSecond, CThird, CFourth;

            // For example, 0xAC01 gives offset 1: leading 0x1100, vowel 0x1161, trailing 0x11A8.
            CFirst = rootCancel - 0xAC00;

            if (CFirst < 0 || CFirst >= (optionsHeader))
            {
                return rootCancel.ToString();
            }

            System.Text.StringBuilder CFive = new System.Text.StringBuilder();

            CSecond = 0x1100 + (CFirst / generatorPosition);
            CThird = 0x1161 + ((CFirst % generatorPosition) / 28);
            CFourth = 0x11A7 + (CFirst % 28);

            CFive.Append((char)CSecond);
            CFive.Append((char)CThird);
            // A trailing index of 0 means the syllable has no final consonant, so no third
            // character is added.
            if (CFourth != 0x11A7)
            {
                CFive.Append((char)CFourth);
            }

            return CFive.ToString();
        }

        static int EditActivator(char rootCancel, char userDataSet)
        {
            int CFirst = rootCancel - 0x1100;
            if (0 <= CFirst && CFirst < 0x13)
            {
                int CFourth = userDataSet - 0x1161;
                if (0 <= CFourth && CFourth < 0x15)
                {
                    // Leading index 1 with vowel index 0 gives 0xAC00 + 21 * 28 = 0xAC24, a
                    // syllable with no trailing consonant.
                    return 0xAC00 + (CFirst * 0x15 + CFourth) * 0x1C;
                }
            }

            int CSecond = rootCancel - 0xAC00;
            // Only syllables whose offset is a multiple of 28 lack a trailing consonant and can
            // take one.
            if (0 <= CSecond && CSecond < (optionsHeader) && (CSecond % 0x1C == 0))
            {
                int CFourth = userDataSet - 0x11A7;
                if (0 <= CFourth && CFourth <= 0x1C)
                {
                    return rootCancel + CFourth;
                }
            }

            return -1;
        }
    }
}
