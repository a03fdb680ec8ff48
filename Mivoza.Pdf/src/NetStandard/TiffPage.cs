/*
 * Holds one TIFF image directory's entries and turns selected ones into arrays and byte blocks.
 * TiffFile fills Entries first and then calls ReadBitsPerSample, ReadExtraSamples, ReadImageData
 * and ReadColorMap on the shared reader. Every reader method follows the same rule for a tag's
 * value: with a Count of 1 the entry's ValueOffset is the value itself, otherwise the method seeks
 * to ValueOffset and reads Count values. Each method returns quietly when the tags it needs are
 * missing, leaving its field null or its list empty.
 */
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class TiffPage
    {
        private bool skipImageData;

        /// <summary>
        /// The same reader TiffFile parses with; these methods seek its stream, so its position is
        /// not kept across calls.
        /// </summary>
        private ByteOrderReader reader;

        private Dictionary<TiffTag, TiffDirectoryEntry> entries;

        /// <summary>
        /// Parallel arrays filled by ReadStripLayout; stripOffsets is null when the two tag counts
        /// differ.
        /// </summary>
        private uint[] stripOffsets;
        private uint[] stripByteCounts;

        /// <summary>
        /// Raw bytes of each strip or tile as stored, in tag order; reading stops at the first
        /// block that runs past the stream end or reads short, keeping the earlier ones.
        /// </summary>
        private List<byte[]> strips;

        private List<byte[]> tiles;

        /// <summary>
        /// Red, green and blue bytes in interleaved triples, built by ReadColorMap.
        /// </summary>
        private byte[] colorMap;
        /// <summary>
        /// Values of BitsPerSample and ExtraSamples respectively.
        /// </summary>
        private uint[] primaryTagValues;
        private uint[] secondaryTagValues;

        internal TiffPage(ByteOrderReader reader, bool skipImageData)
        {
            this.reader = reader;
            this.skipImageData = skipImageData;
            entries = new Dictionary<TiffTag, TiffDirectoryEntry>();
            strips = new List<byte[]>();
            tiles = new List<byte[]>();
        }

        internal Dictionary<TiffTag, TiffDirectoryEntry> Entries
        {
            get { return entries; }
        }

        /// <summary>
        /// Tiles take precedence when both tile tags are present; strips are read only otherwise,
        /// and a page with neither pair loads nothing.
        /// </summary>
        internal void ReadImageData()
        {
            if (entries.ContainsKey(TiffTag.TileOffsets) && entries.ContainsKey(TiffTag.TileByteCounts))
            {
                ReadTiles();
            }
            else
            {
                if (!entries.ContainsKey(TiffTag.StripOffsets) || !entries.ContainsKey(TiffTag.StripByteCounts))
                {
                    return;
                }
                ReadStrips();
            }
        }

        internal void ReadTiles()
        {
            if (!entries.ContainsKey(TiffTag.TileOffsets) || !entries.ContainsKey(TiffTag.TileByteCounts))
            {
                return;
            }
            TiffDirectoryEntry offsetsEntry = entries[TiffTag.TileOffsets];
            uint[] offsets = new uint[offsetsEntry.Count];
            int index;
            // With one tile the value field holds the offset directly.
            if (offsets.Length == 1)
            {
                offsets[0] = offsetsEntry.ValueOffset;
            }
            else
            {
                reader.BaseStream.Seek(offsetsEntry.ValueOffset, SeekOrigin.Begin);
                for (index = 0; index < offsets.Length; index++)
                {
                    // Any field type other than Long is read as a 16-bit value.
                    if (offsetsEntry.FieldType == TiffFieldType.Long)
                    {
                        offsets[index] = reader.ReadUInt32();
                    }
                    else
                    {
                        offsets[index] = reader.ReadUInt16();
                    }
                }
            }
            TiffDirectoryEntry countsEntry = entries[TiffTag.TileByteCounts];
            uint[] byteCounts = new uint[countsEntry.Count];
            if (byteCounts.Length == 1)
            {
                byteCounts[0] = countsEntry.ValueOffset;
            }
            else
            {
                reader.BaseStream.Seek(countsEntry.ValueOffset, SeekOrigin.Begin);
                for (int i = 0; i < byteCounts.Length; i++)
                {
                    if (countsEntry.FieldType == TiffFieldType.Long)
                    {
                        byteCounts[i] = reader.ReadUInt32();
                    }
                    else
                    {
                        byteCounts[i] = reader.ReadUInt16();
                    }
                }
            }
            // Offset and byte-count lists of different lengths load no tiles at all.
            if (byteCounts.Length != offsets.Length)
            {
                return;
            }
            for (int j = 0; j < offsets.Length; j++)
            {
                // The sum is taken as long so two large uint values cannot wrap; for example
                // 4,000,000,000 plus 500,000,000 stays 4,500,000,000 and is compared correctly.
                if ((long)offsets[j] + byteCounts[j] > reader.BaseStream.Length)
                {
                    break;
                }
                byte[] data = new byte[(int)byteCounts[j]];
                reader.BaseStream.Seek(offsets[j], SeekOrigin.Begin);
                // A short read ends loading, keeping the tiles read so far.
                if (reader.BaseStream.Read(data, 0, data.Length) != data.Length)
                {
                    break;
                }
                tiles.Add(data);
            }
        }

        /// <summary>
        /// Fills stripOffsets and stripByteCounts with the same Count-of-1-inline rule as
        /// ReadTiles; when either tag is missing neither field is set.
        /// </summary>
        private void ReadStripLayout()
        {
            if (entries.ContainsKey(TiffTag.StripOffsets) && entries.ContainsKey(TiffTag.StripByteCounts))
            {
                TiffDirectoryEntry offsetsEntry = entries[TiffTag.StripOffsets];
                stripOffsets = new uint[offsetsEntry.Count];
                int index;
                if (stripOffsets.Length == 1)
                {
                    stripOffsets[0] = offsetsEntry.ValueOffset;
                }
                else
                {
                    reader.BaseStream.Seek(offsetsEntry.ValueOffset, SeekOrigin.Begin);
                    for (index = 0; index < stripOffsets.Length; index++)
                    {
                        if (offsetsEntry.FieldType == TiffFieldType.Long)
                        {
                            stripOffsets[index] = reader.ReadUInt32();
                        }
                        else
                        {
                            stripOffsets[index] = reader.ReadUInt16();
                        }
                    }
                }
                TiffDirectoryEntry countsEntry = entries[TiffTag.StripByteCounts];
                stripByteCounts = new uint[countsEntry.Count];
                if (stripByteCounts.Length == 1)
                {
                    stripByteCounts[0] = countsEntry.ValueOffset;
                }
                else
                {
                    reader.BaseStream.Seek(countsEntry.ValueOffset, SeekOrigin.Begin);
                    for (int i = 0; i < stripByteCounts.Length; i++)
                    {
                        if (countsEntry.FieldType == TiffFieldType.Long)
                        {
                            stripByteCounts[i] = reader.ReadUInt32();
                        }
                        else
                        {
                            stripByteCounts[i] = reader.ReadUInt16();
                        }
                    }
                }
                // A null stripOffsets is the signal ReadStrips checks to load nothing.
                if (stripByteCounts.Length != stripOffsets.Length)
                {
                    stripOffsets = null;
                }
            }
        }

        private void ReadStrips()
        {
            ReadStripLayout();
            if (stripOffsets == null)
            {
                return;
            }
            for (int i = 0; i < stripOffsets.Length; i++)
            {
                // As in ReadTiles, the long cast keeps the end-position check from wrapping, and
                // the first strip past the end stops the loop.
                if ((long)stripOffsets[i] + stripByteCounts[i] > reader.BaseStream.Length)
                {
                    break;
                }
                byte[] data = new byte[(int)stripByteCounts[i]];
                reader.BaseStream.Seek(stripOffsets[i], SeekOrigin.Begin);
                if (reader.BaseStream.Read(data, 0, data.Length) != data.Length)
                {
                    break;
                }
                strips.Add(data);
            }
        }

        internal void ReadColorMap()
        {
            if (!entries.ContainsKey(TiffTag.ColorMap))
            {
                return;
            }
            TiffDirectoryEntry entry = entries[TiffTag.ColorMap];
            // Count is the total number of 16-bit values, three per colour, so 768 gives 256
            // colours; a count that isn't a multiple of three leaves the last bytes zero.
            colorMap = new byte[entry.Count];
            int colorCount = entry.Count / 3;
            reader.BaseStream.Seek(entry.ValueOffset, SeekOrigin.Begin);
            byte[] sample = new byte[2];
            // The map stores all reds, then all greens, then all blues; the three loops place each
            // plane into positions 0, 1 and 2 of every triple.
            for (int i = 0; i < colorCount; i++)
            {
                reader.BaseStream.Read(sample, 0, sample.Length);
                // The first byte is the high byte. Adding 0.5 before truncation rounds the scaled
                // value: 65535 gives 255, 32768 gives 128 and 0 gives 0.
                int red = 256 * sample[0] + sample[1];
                colorMap[3 * i] = (byte)(255.0 * red / 65535.0 + 0.5);
            }
            for (int j = 0; j < colorCount; j++)
            {
                reader.BaseStream.Read(sample, 0, sample.Length);
                int green = 256 * sample[0] + sample[1];
                colorMap[3 * j + 1] = (byte)(255.0 * green / 65535.0 + 0.5);
            }
            for (int k = 0; k < colorCount; k++)
            {
                reader.BaseStream.Read(sample, 0, sample.Length);
                int blue = 256 * sample[0] + sample[1];
                colorMap[3 * k + 2] = (byte)(255.0 * blue / 65535.0 + 0.5);
            }
        }

        internal void ReadBitsPerSample()
        {
            if (!entries.ContainsKey(TiffTag.BitsPerSample))
            {
                return;
            }
            TiffDirectoryEntry entry = entries[TiffTag.BitsPerSample];
            // A single value sits in the entry itself, already read by ReadDirectoryEntry.
            if (entry.Count == 1)
            {
                primaryTagValues = new uint[1];
                primaryTagValues[0] = entry.ValueOffset;
                return;
            }
            reader.BaseStream.Seek(entry.ValueOffset, SeekOrigin.Begin);
            primaryTagValues = new uint[entry.Count];
            for (int i = 0; i < entry.Count; i++)
            {
                // Short values are read as 16 bits and any other field type as 32 bits, the
                // reverse default of ReadTiles.
                if (entry.FieldType == TiffFieldType.Short)
                {
                    primaryTagValues[i] = reader.ReadUInt16();
                }
                else
                {
                    primaryTagValues[i] = reader.ReadUInt32();
                }
            }
        }

        /// <summary>
        /// Same layout rules as ReadBitsPerSample, storing the ExtraSamples values instead.
        /// </summary>
        internal void ReadExtraSamples()
        {
            if (!entries.ContainsKey(TiffTag.ExtraSamples))
            {
                return;
            }
            TiffDirectoryEntry entry = entries[TiffTag.ExtraSamples];
            if (entry.Count == 1)
            {
                secondaryTagValues = new uint[1];
                secondaryTagValues[0] = entry.ValueOffset;
                return;
            }
            reader.BaseStream.Seek(entry.ValueOffset, SeekOrigin.Begin);
            secondaryTagValues = new uint[entry.Count];
            for (int i = 0; i < entry.Count; i++)
            {
                if (entry.FieldType == TiffFieldType.Short)
                {
                    secondaryTagValues[i] = reader.ReadUInt16();
                }
                else
                {
                    secondaryTagValues[i] = reader.ReadUInt32();
                }
            }
        }
    }
}
