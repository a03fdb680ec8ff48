/*
 * Parses the header of a TrueType or OpenType font, or of one font inside a 'ttcf' collection,
 * from a stream. It reads the offset table and its table directory into the base class's
 * tableDirectory. It then has the base class load every table's bytes. GetTableEntry gives the
 * base class lookups that return null when a tag is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.NetStandard
{
    internal class TrueTypeFontFile : TrueTypeFontProgram
    {
        /// <summary>
        /// Picks which font of a 'ttcf' collection is read; it is checked against the collection's
        /// font count before use.
        /// </summary>
        private int fontIndex = 0;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="stream">The stream containing TrueType font data.</param>
        internal TrueTypeFontFile(Stream stream)
        {
            // Nothing is read here; ReadTableDirectory does the parsing later.
            fontStream = stream;
        }

        /// <summary>
        /// Load TrueType font data from the font program stream.
        /// </summary>
        protected override void ReadTableDirectory()
        {
            // Becomes false only when the sfnt tag is not recognised, and then no table data is
            // loaded.
            bool b = true;
            if (fontStream != null)
            {
                reader = new BinaryReader(fontStream);

                uint scalerType10 = 0x74727565; // true
                uint scalerType = 0x4F54544F; // OTTO
                uint scalerType20 = 0x74746366; // ttcf
                // ReadUInt32 is big-endian, so the four tag bytes compare directly with these
                // constants.
                uint scalerType2 = ReadUInt32(reader);

                if (scalerType2 == scalerType20)
                {
                    // Skips the collection version; the font count and one offset per font follow.
                    ReadUInt32(reader);
                    uint numFonts = ReadUInt32(reader);

                    if (fontIndex < 0 || fontIndex >= numFonts)
                    {
                        throw new ArgumentOutOfRangeException("fontIndex", "Font index cannot be less than zero or greater than number of fonts in the collection.");
                    }

                    uint[] offsets = new uint[numFonts];
                    for (int i = 0; i < numFonts; i++)
                    {
                        offsets[i] = ReadUInt32(reader);
                    }

                    // Jumps to the chosen font's own offset table and rereads its tag, so the code
                    // below treats it like a single font.
                    long x = reader.BaseStream.Seek(offsets[fontIndex], SeekOrigin.Begin);

                    scalerType2 = ReadUInt32(reader);
                }

                offsetTable = new OffsetTable();
                // The tag read as 16.16 fixed point, e.g. 0x00010000 / 65536 gives 1.0, which the
                // next test accepts.
                offsetTable.SfntVersion = (float) scalerType2 / 0x00010000;

                if (offsetTable.SfntVersion ==1 || scalerType2 == scalerType10 || scalerType2 == scalerType)
                {
                    offsetTable.NumTables = ReadUInt16(reader);
                    offsetTable.SearchRange = ReadUInt16(reader);
                    offsetTable.EntryRange = ReadUInt16(reader);
                    offsetTable.RangeShift = ReadUInt16(reader);

                    tableDirectory = new Dictionary<string, DirectoryEntry>();
                    // Each directory record is 16 bytes: tag, checksum, offset and length. A
                    // repeated tag replaces the earlier entry.
                    for (int i = 0; i < offsetTable.NumTables; i++)
                    {
                        DirectoryEntry directoryEntry = new DirectoryEntry();
                        directoryEntry.Tag = ReadUInt32(reader);
                        directoryEntry.CheckSum = ReadUInt32(reader);
                        directoryEntry.Offset = ReadUInt32(reader);
                        directoryEntry.Length = ReadUInt32(reader);
                        TableDirectory[directoryEntry.TagName] = directoryEntry;
                    }
                }
                else
                {
                    b = false;
                }
            }

            if (b)
            {
                // LoadTables seeks through the same reader; afterwards the table bytes live in
                // each entry's TableData, so the reader is dropped.
                LoadTables();
                reader = null;
            }
        }

        /// <summary>
        /// Gets directory entry for the specified table tag.
        /// </summary>
        /// <param name="tag">The table tag.</param>
        /// <returns>Directory entry.</returns>
        protected override DirectoryEntry GetTableEntry(string tag)
        {
            // A missing tag yields null instead of throwing; the base class's Table helper relies
            // on this.
            DirectoryEntry directoryEntry = null;
            if (TableDirectory.ContainsKey(tag))
            {
                directoryEntry = TableDirectory[tag];
            }
            return directoryEntry;
        }
    }

}
