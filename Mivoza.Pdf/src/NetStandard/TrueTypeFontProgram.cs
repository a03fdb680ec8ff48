/*
 * Holds a parsed TrueType font and builds what embedding it needs. A derived class fills
 * tableDirectory and then calls LoadTables, which copies each table's bytes and decodes
 * unitsPerEm, indexToLocFormat, the glyph count and a format 4 Unicode cmap. RecordUsedGlyphs maps
 * text through that cmap into usedGlyphs. CreateSubsetProgram hands usedGlyphs to a
 * TrueTypeSubsetter, and CidSet is available only after that call. CreateToUnicodeMap writes
 * usedGlyphs out as a CMap. The subsetter receives the same dictionary and adds composite
 * components to it, so a ToUnicode map built after subsetting lists them as well.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A TrueType font program: the table directory (read by the derived class), the head, maxp
    /// and cmap tables, the glyphs used so far, and what embedding needs: the subset program, the
    /// CIDSet and a ToUnicode map.
    /// </summary>
    internal abstract class TrueTypeFontProgram
    {
        protected Stream fontStream;
        protected BinaryReader reader;
        protected OffsetTable offsetTable;
        protected Dictionary<string, DirectoryEntry> tableDirectory;

        private HeadTable head;
        private MaxpTable maxp;
        /// <summary>
        /// Unicode code unit to glyph id, filled only from the format 4 cmap; glyph 0 is never
        /// stored.
        /// </summary>
        private Dictionary<int, int> characterToGlyph = new Dictionary<int, int>();
        /// <summary>
        /// Glyph id to the character last recorded for it. The keys become the subset's glyphs and
        /// the ToUnicode codes.
        /// </summary>
        private Dictionary<int, char> usedGlyphs = new Dictionary<int, char>();
        private TrueTypeSubsetter subset;

        /// <summary>Reads the table directory.</summary>
        protected abstract void ReadTableDirectory();

        /// <summary>The directory entry of a table, or null.</summary>
        protected abstract DirectoryEntry GetTableEntry(string tag);

        internal Dictionary<string, DirectoryEntry> TableDirectory => tableDirectory;

        internal HeadTable Head => head;

        internal MaxpTable Maxp => maxp;

        /// <summary>The subset program is embedded.</summary>
        internal bool IsEmbedded => true;

        /// <summary>The CIDSet of the subset, once CreateSubsetProgram has run.</summary>
        internal PdfBlockStream CidSet => subset != null ? subset.CidSet : null;

        /// <summary>Big-endian 32-bit value.</summary>
        protected static uint ReadUInt32(BinaryReader reader)
        {
            // Near the end of the stream ReadBytes returns fewer bytes, and the indexing then
            // throws.
            byte[] b = reader.ReadBytes(4);
            // E.g. bytes 00 01 00 00 give 0x00010000.
            return (uint)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
        }

        /// <summary>Big-endian 16-bit value.</summary>
        protected static ushort ReadUInt16(BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(2);
            return (ushort)((b[0] << 8) | b[1]);
        }

        /// <summary>
        /// Loads the table data and reads head, maxp and the Unicode cmap.
        /// </summary>
        protected void LoadTables()
        {
            foreach (DirectoryEntry entry in tableDirectory.Values)
            {
                // Each table is read from its absolute offset in the stream, whatever order the
                // directory lists them in.
                reader.BaseStream.Position = entry.Offset;
                entry.TableData = reader.ReadBytes((int)entry.Length);
            }

            byte[] data = Table("head");
            head = new HeadTable();
            // unitsPerEm sits at byte 18 and indexToLocFormat at byte 50; a shorter table leaves
            // the defaults in place.
            if (data != null && data.Length >= 54)
            {
                head.UnitsPerEm = (ushort)ReadInt(data, 18, 2);
                head.IndexToLocFormat = (short)ReadInt(data, 50, 2);
            }

            data = Table("maxp");
            maxp = new MaxpTable();
            if (data != null && data.Length >= 6)
            {
                // numGlyphs is the 16-bit value at byte 4, after the 4-byte version.
                maxp.NumGlyphs = (uint)ReadInt(data, 4, 2);
            }

            data = Table("cmap");
            if (data != null)
            {
                ReadUnicodeCmap(data);
            }
        }

        /// <summary>
        /// Records the glyphs that draw the text.
        /// </summary>
        internal void RecordUsedGlyphs(string text)
        {
            // Characters with no cmap entry are skipped. Each surrogate half is looked up on its
            // own, and format 4 covers only 16-bit codes.
            foreach (char c in text)
            {
                int glyph;
                if (characterToGlyph.TryGetValue(c, out glyph))
                {
                    usedGlyphs[glyph] = c;
                }
            }
        }

        /// <summary>
        /// The font program reduced to the used glyphs.
        /// </summary>
        internal PdfBlockStream CreateSubsetProgram()
        {
            // A new subsetter is made on each call, and it may add composite components to
            // usedGlyphs.
            subset = new TrueTypeSubsetter(this, usedGlyphs);
            return subset.CreateFontProgram();
        }

        /// <summary>
        /// A ToUnicode CMap from glyph ids (Identity-H codes) to the characters they draw.
        /// </summary>
        internal PdfCosStream CreateToUnicodeMap()
        {
            StringBuilder map = new StringBuilder();
            map.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
            map.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
            map.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
            // Entries follow the dictionary's enumeration order. They are written in bfchar blocks
            // of at most 100, so 250 glyphs give blocks of 100, 100 and 50.
            List<KeyValuePair<int, char>> entries = new List<KeyValuePair<int, char>>(usedGlyphs);
            for (int start = 0; start < entries.Count; start += 100)
            {
                int count = System.Math.Min(100, entries.Count - start);
                map.Append(count).Append(" beginbfchar\n");
                for (int i = start; i < start + count; i++)
                {
                    // E.g. glyph 36 drawing 'A' gives <0024> <0041>.
                    map.AppendFormat("<{0:X4}> <{1:X4}>\n", entries[i].Key, (int)entries[i].Value);
                }
                map.Append("endbfchar\n");
            }
            map.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");

            PdfCosStream stream = new PdfCosStream();
            stream.Stream = Encoding.ASCII.GetBytes(map.ToString());
            return stream;
        }

        private byte[] Table(string tag)
        {
            DirectoryEntry entry = GetTableEntry(tag);
            return entry != null ? entry.TableData : null;
        }

        /// <summary>
        /// Big-endian unsigned read of length bytes; with length 4, values of 2^31 or more come out
        /// negative.
        /// </summary>
        private static int ReadInt(byte[] data, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        /// <summary>
        /// Reads the format 4 subtable of the Unicode (3,1) or (0,x) encoding.
        /// </summary>
        private void ReadUnicodeCmap(byte[] data)
        {
            // The cmap header holds version and table count, then 8-byte records of platform,
            // encoding and subtable offset starting at byte 4.
            int tables = ReadInt(data, 2, 2);
            for (int t = 0; t < tables; t++)
            {
                int platform = ReadInt(data, 4 + t * 8, 2);
                int encoding = ReadInt(data, 6 + t * 8, 2);
                int offset = ReadInt(data, 8 + t * 8, 4);
                // Accepts platform 3 encoding 1 or any platform 0, and only a format 4 subtable
                // long enough for its 14-byte header. The first match wins, through the return
                // below.
                if (!((platform == 3 && encoding == 1) || platform == 0) || offset + 14 > data.Length || ReadInt(data, offset, 2) != 4)
                {
                    continue;
                }
                // segCountX2 is halved. The arrays follow in order: endCode at +14, a 2-byte pad,
                // then startCode, idDelta and idRangeOffset, each two bytes per segment.
                int segments = ReadInt(data, offset + 6, 2) / 2;
                int ends = offset + 14;
                int starts = ends + segments * 2 + 2;
                int deltas = starts + segments * 2;
                int ranges = deltas + segments * 2;
                for (int s = 0; s < segments; s++)
                {
                    int end = ReadInt(data, ends + s * 2, 2);
                    int first = ReadInt(data, starts + s * 2, 2);
                    int delta = (short)ReadInt(data, deltas + s * 2, 2);
                    int rangeOffset = ReadInt(data, ranges + s * 2, 2);
                    // 0xFFFF is skipped; it only closes the final sentinel segment.
                    for (int c = first; c <= end && c != 0xFFFF; c++)
                    {
                        int glyph;
                        if (rangeOffset == 0)
                        {
                            // Addition modulo 65536, e.g. c = 0x41 with delta -29 gives glyph 36.
                            glyph = (c + delta) & 0xFFFF;
                        }
                        else
                        {
                            // idRangeOffset counts from its own slot in the array, so the entry
                            // lies at that slot plus rangeOffset plus 2 * (c - first).
                            int index = ranges + s * 2 + rangeOffset + (c - first) * 2;
                            glyph = index + 1 < data.Length ? ReadInt(data, index, 2) : 0;
                            if (glyph != 0)
                            {
                                glyph = (glyph + delta) & 0xFFFF;
                            }
                        }
                        // Glyph 0 means no glyph, so those characters stay unmapped and
                        // RecordUsedGlyphs ignores them.
                        if (glyph != 0)
                        {
                            characterToGlyph[c] = glyph;
                        }
                    }
                }
                return;
            }
        }
    }
}
