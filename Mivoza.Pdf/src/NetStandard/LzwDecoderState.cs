namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// State of the LZW decoder (LzwDecoder): the 4096-entry string table, code width, EarlyChange,
    /// the next free code, the previous code and the output buffer of the current string.
    /// </summary>
    internal class LzwDecoderState
    {
        /// <summary>
        /// One table entry: last byte, first byte, string length and prefix code (-1 for none).
        /// </summary>
        internal struct Entry
        {
            internal byte LastByte;
            internal byte FirstByte;
            internal ushort Length;
            internal int Prefix;
        }

        internal Entry[] Table = new Entry[4096];

        /// <summary>Decoding has ended.</summary>
        internal bool Finished;

        /// <summary>EarlyChange (1 or 0).</summary>
        internal int EarlyChange;

        /// <summary>Current code width in bits.</summary>
        internal int CodeWidth;

        /// <summary>Last code read.</summary>
        internal int LastCode;

        /// <summary>Next free table slot.</summary>
        internal int NextFreeSlot;

        /// <summary>Previous code, -1 after a reset.</summary>
        internal int PreviousCode;

        /// <summary>The bytes of the current string.</summary>
        internal byte[] StringBuffer = new byte[4096];

        /// <summary>Next byte of StringBuffer to write.</summary>
        internal int WriteIndex;

        /// <summary>Number of bytes in StringBuffer.</summary>
        internal int StringLength;
    }
}
