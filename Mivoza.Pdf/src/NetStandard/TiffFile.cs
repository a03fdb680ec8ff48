/*
 * Parses a TIFF stream into TiffPage objects, one per image file directory. Read picks a
 * byte-order reader from the header, then follows the chain of directory offsets, filling each
 * page's Entries through ReadDirectoryEntry. Only after the chain ends does it ask each page for
 * its sample tables and, when the flags say so, its image data and colour map; those calls seek
 * elsewhere in the stream.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
    internal class TiffFile
    {
        private List<TiffPage> pages;

        private long currentBaseOffset;

        internal TiffFile()
        {
            pages = new List<TiffPage>();
        }

        internal List<TiffPage> Pages
        {
            get { return pages; }
        }

        internal void Read(Stream stream, long baseOffset, bool loadImageData, bool loadColorMap)
        {
            ByteOrderReader reader = null;
            // The two marker bytes are ASCII "II" for little-endian and "MM" for big-endian; any
            // other pair fails.
            int firstByte = stream.ReadByte();
            int secondByte = stream.ReadByte();
            if (firstByte == 73 && secondByte == 73)
            {
                reader = new LittleEndianReader(stream);
            }
            else
            {
                if (firstByte != 77 || secondByte != 77)
                {
                    throw new TiffDecodeException("Invalid TIFF marker, unknown byte order");
                }
                reader = new BigEndianReader(stream);
            }
            int marker = reader.ReadInt16();
            if (marker != 42)
            {
                throw new TiffDecodeException($"Invalid TIFF marker, expected value 42, actual value: {marker}");
            }
            uint directoryOffset = 0u;
            currentBaseOffset = baseOffset;
            // Offsets already followed, so a directory chain that points back to an earlier
            // directory ends the loop instead of repeating forever.
            HashSet<uint> visitedOffsets = new HashSet<uint>();
            while (true)
            {
                directoryOffset = reader.ReadUInt32();
                // The first pass reads the offset right after the header, later passes the
                // next-directory offset that follows the last entry; a zero offset, one landing at
                // or past the stream end, or a repeated one ends the chain.
                if (directoryOffset > 0 && baseOffset + directoryOffset < stream.Length && visitedOffsets.Add(directoryOffset))
                {
                    stream.Seek(baseOffset + directoryOffset, SeekOrigin.Begin);
                    short entryCount = reader.ReadInt16();
                    if (entryCount < 0)
                    {
                        break;
                    }
                    // The page is added before its entries are read, so a directory whose entries
                    // stop early still yields a page.
                    TiffPage page = new TiffPage(reader, !loadImageData);
                    pages.Add(page);
                    for (; entryCount > 0; entryCount -= 1)
                    {
                        TiffDirectoryEntry entry = ReadDirectoryEntry(reader);
                        if (entry == null)
                        {
                            break;
                        }
                        page.Entries[entry.Tag] = entry;
                    }
                    continue;
                }
                break;
            }
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].ReadBitsPerSample();
            }
            for (int j = 0; j < pages.Count; j++)
            {
                pages[j].ReadExtraSamples();
            }
            if (loadImageData)
            {
                for (int k = 0; k < pages.Count; k++)
                {
                    pages[k].ReadImageData();
                }
            }
            if (!loadColorMap)
            {
                return;
            }
            for (int l = 0; l < pages.Count; l++)
            {
                pages[l].ReadColorMap();
            }
        }

        private TiffDirectoryEntry ReadDirectoryEntry(ByteOrderReader reader)
        {
            // A tag of 0 returns null, which stops reading the current directory.
            ushort tag = reader.ReadUInt16();
            if (tag <= 0)
            {
                return null;
            }
            TiffFieldType fieldType = (TiffFieldType)reader.ReadInt16();
            int count = reader.ReadInt32();
            uint value = 0u;
            // A single Short fills the first two bytes of the value field; the other two are read
            // only to reach the next entry. Every other case reads the field as one 32-bit number.
            if (fieldType == TiffFieldType.Short && count == 1)
            {
                value = reader.ReadUInt16();
                reader.ReadInt16();
            }
            else
            {
                value = reader.ReadUInt32();
            }
            TiffDirectoryEntry entry = new TiffDirectoryEntry();
            entry.Tag = (TiffTag)tag;
            entry.FieldType = fieldType;
            entry.ValueOffset = value;
            entry.Count = count;
            if (fieldType == TiffFieldType.Rational)
            {
                // Reads the fraction at its offset, then restores the position so the directory is
                // still read in order.
                long position = reader.BaseStream.Position;
                reader.BaseStream.Seek(currentBaseOffset + value, SeekOrigin.Begin);
                uint numerator = reader.ReadUInt32();
                uint denominator = reader.ReadUInt32();
                reader.BaseStream.Position = position;
                // A zero denominator leaves RationalValue at its default 0; for example 300 over 1
                // gives 300.0.
                if (denominator != 0)
                {
                    entry.RationalValue = numerator / (double)denominator;
                }
            }
            return entry;
        }
    }
}
