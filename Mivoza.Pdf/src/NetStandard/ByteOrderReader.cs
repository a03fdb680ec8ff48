using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads integers of a given byte order from a stream (TIFF headers, PNG chunks).
    /// </summary>
    internal abstract class ByteOrderReader
    {
        private Stream stream;
        private byte[] buffer = new byte[4];

        protected ByteOrderReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>The underlying stream.</summary>
        internal Stream BaseStream => stream;

        protected abstract bool BigEndian { get; }

        private uint Read(int count)
        {
            int read = stream.Read(buffer, 0, count);
            for (int i = read; i < count; i++)
            {
                buffer[i] = 0;
            }
            uint value = 0;
            for (int i = 0; i < count; i++)
            {
                int index = BigEndian ? i : count - 1 - i;
                value = (value << 8) | buffer[index];
            }
            return value;
        }

        /// <summary>Signed 32-bit value.</summary>
        internal int ReadInt32() => (int)Read(4);

        /// <summary>Unsigned 32-bit value.</summary>
        internal uint ReadUInt32() => Read(4);

        /// <summary>Unsigned 16-bit value.</summary>
        internal ushort ReadUInt16() => (ushort)Read(2);

        /// <summary>Signed 16-bit value.</summary>
        internal short ReadInt16() => (short)Read(2);

        /// <summary>One byte.</summary>
        internal int ReadByte() => (int)Read(1);
    }

    /// <summary>Big-endian reader (PNG, "MM" TIFF).</summary>
    internal class BigEndianReader : ByteOrderReader
    {
        internal BigEndianReader(Stream stream) : base(stream)
        {
        }

        protected override bool BigEndian => true;
    }

    /// <summary>Little-endian reader ("II" TIFF).</summary>
    internal class LittleEndianReader : ByteOrderReader
    {
        internal LittleEndianReader(Stream stream) : base(stream)
        {
        }

        protected override bool BigEndian => false;
    }
}
