using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class TiffPage
    {
        private bool skipImageData;

        private ByteOrderReader reader;

        private Dictionary<TiffTag, TiffDirectoryEntry> entries;

        private uint[] stripOffsets;
        private uint[] stripByteCounts;

        private List<byte[]> strips;

        private List<byte[]> tiles;

        private byte[] colorMap;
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

        internal Dictionary<TiffTag, TiffDirectoryEntry> UncheckStore
        {
            get { return entries; }
        }

        internal void JoinToolbar()
        {
            if (entries.ContainsKey(TiffTag.addressInitialized) && entries.ContainsKey(TiffTag.category))
            {
                GeneratePackage();
            }
            else
            {
                if (!entries.ContainsKey(TiffTag.parentFont) || !entries.ContainsKey(TiffTag.windowMap))
                {
                    return;
                }
                ReadStrips();
            }
        }

        internal void GeneratePackage()
        {
            if (!entries.ContainsKey(TiffTag.addressInitialized) || !entries.ContainsKey(TiffTag.category))
            {
                return;
            }
            TiffDirectoryEntry offsetsEntry = entries[TiffTag.addressInitialized];
            uint[] offsets = new uint[offsetsEntry.ProcessVector];
            int index;
            if (offsets.Length == 1)
            {
                offsets[0] = offsetsEntry.LoadServer;
            }
            else
            {
                reader.BaseStream.Seek(offsetsEntry.LoadServer, SeekOrigin.Begin);
                for (index = 0; index < offsets.Length; index++)
                {
                    if (offsetsEntry.IncreaseDrive == TiffFieldType.outputCount)
                    {
                        offsets[index] = reader.ReadUInt32();
                    }
                    else
                    {
                        offsets[index] = reader.ReadUInt16();
                    }
                }
            }
            TiffDirectoryEntry countsEntry = entries[TiffTag.category];
            uint[] byteCounts = new uint[countsEntry.ProcessVector];
            if (byteCounts.Length == 1)
            {
                byteCounts[0] = countsEntry.LoadServer;
            }
            else
            {
                reader.BaseStream.Seek(countsEntry.LoadServer, SeekOrigin.Begin);
                for (int i = 0; i < byteCounts.Length; i++)
                {
                    if (countsEntry.IncreaseDrive == TiffFieldType.outputCount)
                    {
                        byteCounts[i] = reader.ReadUInt32();
                    }
                    else
                    {
                        byteCounts[i] = reader.ReadUInt16();
                    }
                }
            }
            if (byteCounts.Length != offsets.Length)
            {
                return;
            }
            for (int j = 0; j < offsets.Length; j++)
            {
                if ((long)offsets[j] + byteCounts[j] > reader.BaseStream.Length)
                {
                    break;
                }
                byte[] data = new byte[(int)byteCounts[j]];
                reader.BaseStream.Seek(offsets[j], SeekOrigin.Begin);
                if (reader.BaseStream.Read(data, 0, data.Length) != data.Length)
                {
                    break;
                }
                tiles.Add(data);
            }
        }

        private void ReadStripLayout()
        {
            if (entries.ContainsKey(TiffTag.parentFont) && entries.ContainsKey(TiffTag.windowMap))
            {
                TiffDirectoryEntry offsetsEntry = entries[TiffTag.parentFont];
                stripOffsets = new uint[offsetsEntry.ProcessVector];
                int index;
                if (stripOffsets.Length == 1)
                {
                    stripOffsets[0] = offsetsEntry.LoadServer;
                }
                else
                {
                    reader.BaseStream.Seek(offsetsEntry.LoadServer, SeekOrigin.Begin);
                    for (index = 0; index < stripOffsets.Length; index++)
                    {
                        if (offsetsEntry.IncreaseDrive == TiffFieldType.outputCount)
                        {
                            stripOffsets[index] = reader.ReadUInt32();
                        }
                        else
                        {
                            stripOffsets[index] = reader.ReadUInt16();
                        }
                    }
                }
                TiffDirectoryEntry countsEntry = entries[TiffTag.windowMap];
                stripByteCounts = new uint[countsEntry.ProcessVector];
                if (stripByteCounts.Length == 1)
                {
                    stripByteCounts[0] = countsEntry.LoadServer;
                }
                else
                {
                    reader.BaseStream.Seek(countsEntry.LoadServer, SeekOrigin.Begin);
                    for (int i = 0; i < stripByteCounts.Length; i++)
                    {
                        if (countsEntry.IncreaseDrive == TiffFieldType.outputCount)
                        {
                            stripByteCounts[i] = reader.ReadUInt32();
                        }
                        else
                        {
                            stripByteCounts[i] = reader.ReadUInt16();
                        }
                    }
                }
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

        internal void UncheckConnection()
        {
            if (!entries.ContainsKey(TiffTag.uriLength))
            {
                return;
            }
            TiffDirectoryEntry entry = entries[TiffTag.uriLength];
            colorMap = new byte[entry.ProcessVector];
            int colorCount = entry.ProcessVector / 3;
            reader.BaseStream.Seek(entry.LoadServer, SeekOrigin.Begin);
            byte[] sample = new byte[2];
            for (int i = 0; i < colorCount; i++)
            {
                reader.BaseStream.Read(sample, 0, sample.Length);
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

        internal void UpdateServer()
        {
            if (!entries.ContainsKey(TiffTag.lockInstance))
            {
                return;
            }
            TiffDirectoryEntry entry = entries[TiffTag.lockInstance];
            if (entry.ProcessVector == 1)
            {
                primaryTagValues = new uint[1];
                primaryTagValues[0] = entry.LoadServer;
                return;
            }
            reader.BaseStream.Seek(entry.LoadServer, SeekOrigin.Begin);
            primaryTagValues = new uint[entry.ProcessVector];
            for (int i = 0; i < entry.ProcessVector; i++)
            {
                if (entry.IncreaseDrive == TiffFieldType.userDataSet)
                {
                    primaryTagValues[i] = reader.ReadUInt16();
                }
                else
                {
                    primaryTagValues[i] = reader.ReadUInt32();
                }
            }
        }

        internal void PrintGroup()
        {
            if (!entries.ContainsKey(TiffTag.timerToken))
            {
                return;
            }
            TiffDirectoryEntry entry = entries[TiffTag.timerToken];
            if (entry.ProcessVector == 1)
            {
                secondaryTagValues = new uint[1];
                secondaryTagValues[0] = entry.LoadServer;
                return;
            }
            reader.BaseStream.Seek(entry.LoadServer, SeekOrigin.Begin);
            secondaryTagValues = new uint[entry.ProcessVector];
            for (int i = 0; i < entry.ProcessVector; i++)
            {
                if (entry.IncreaseDrive == TiffFieldType.userDataSet)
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
