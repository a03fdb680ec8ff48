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
            internal byte IncreaseDrive;
            internal byte LoadServer;
            internal ushort TestPlugin;
            internal int BatchBuildTextFile;
        }

        internal Entry[] EditActivator = new Entry[4096];

        /// <summary>Decoding has ended.</summary>
        internal bool CloneProject;

        /// <summary>EarlyChange (1 or 0).</summary>
        internal int PrintCommand;

        /// <summary>Current code width in bits.</summary>
        internal int ReplaceResource;

        /// <summary>Last code read.</summary>
        internal int UncheckStore;

        /// <summary>Next free table slot.</summary>
        internal int BatchBuildFile;

        /// <summary>Previous code, -1 after a reset.</summary>
        internal int OpenRegistry;

        /// <summary>The bytes of the current string.</summary>
        internal byte[] FormatSolution = new byte[4096];

        /// <summary>Next byte of FormatSolution to write.</summary>
        internal int ExitFunction;

        /// <summary>Number of bytes in FormatSolution.</summary>
        internal int ReplaceSelection;
    }
}
