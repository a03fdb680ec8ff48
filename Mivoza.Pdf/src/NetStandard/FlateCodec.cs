using System.IO;
using System.IO.Compression;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Push-style zlib (Flate) codec over System.IO.Compression.ZLibStream: bytes given to
    /// Write are compressed, or collected and inflated, into the output stream.
    /// </summary>
    internal class FlateCodec
    {
        private Stream output;
        private FlateCodecMode mode;
        private ZLibStream deflater;
        private MemoryStream compressed;

        internal FlateCodec(Stream outputStream, FlateCodecMode codecMode, FlateCompressionLevel compressionLevel)
        {
            output = outputStream;
            mode = codecMode;
            if (mode == FlateCodecMode.Compress)
            {
                CompressionLevel level = (int)compressionLevel <= 0 ? CompressionLevel.NoCompression : (int)compressionLevel < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
                deflater = new ZLibStream(output, level, true);
            }
            else
            {
                compressed = new MemoryStream();
            }
        }

        /// <summary>
        /// Takes the next piece of input; returns the count of input bytes left unused (always 0).
        /// </summary>
        internal int Write(byte[] buffer, int offset, int count)
        {
            if (deflater != null)
            {
                deflater.Write(buffer, offset, count);
            }
            else
            {
                compressed.Write(buffer, offset, count);
            }
            return 0;
        }

        /// <summary>
        /// Finishes: flushes the compressed data, or inflates what was collected. A damaged or cut
        /// compressed stream keeps the bytes inflated before the damage.
        /// </summary>
        internal void Finish()
        {
            if (deflater != null)
            {
                deflater.Flush();
                return;
            }

            compressed.Position = 0;
            byte[] buffer = new byte[16384];
            using (ZLibStream inflater = new ZLibStream(compressed, CompressionMode.Decompress, true))
            {
                try
                {
                    int count;
                    while ((count = inflater.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                    }
                }
                catch (InvalidDataException)
                {
                }
            }
            compressed.SetLength(0);
        }

        /// <summary>
        /// Closes the codec; the output stream stays open.
        /// </summary>
        internal void Close()
        {
            if (deflater != null)
            {
                deflater.Dispose();
                deflater = null;
            }
        }
    }
}
