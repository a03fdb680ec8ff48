using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads the header of a JPEG stream: size and components from the SOF marker, the Adobe APP14
    /// marker (inverted CMYK) and the EXIF orientation. The stream position is restored.
    /// </summary>
    internal class JpegHeaderReader
    {
        private Stream stream;
        private bool isCmyk;
        private int height;

        internal JpegHeaderReader(Stream stream)
        {
            this.stream = stream;
            Orientation = 1;
        }

        /// <summary>Number of colour components.</summary>
        internal int ComponentCount { get; private set; }

        /// <summary>An Adobe APP14 marker is present (CMYK data is stored inverted).</summary>
        internal bool HasAdobeMarker { get; private set; }

        /// <summary>EXIF orientation (1 to 8).</summary>
        internal int Orientation { get; private set; }

        /// <summary>Width in pixels.</summary>
        internal int Width { get; private set; }

        /// <summary>Height in pixels.</summary>
        internal int Height { get; private set; }

        /// <summary>
        /// Reads the markers up to the start of scan; false when the data is not a JPEG image.
        /// </summary>
        internal bool ReadHeader()
        {
            long start = stream.Position;
            try
            {
                if (stream.ReadByte() != 0xFF || stream.ReadByte() != 0xD8)
                {
                    return false;
                }
                while (true)
                {
                    int b = stream.ReadByte();
                    while (b == 0xFF)
                    {
                        b = stream.ReadByte();
                    }
                    if (b < 0)
                    {
                        return Width > 0;
                    }
                    int marker = b;
                    if (marker == 0xD9 || marker == 0xDA)
                    {
                        return Width > 0;
                    }
                    if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                    {
                        continue;
                    }
                    int length = ReadUInt16() - 2;
                    if (length < 0)
                    {
                        return false;
                    }
                    byte[] data = new byte[length];
                    if (stream.Read(data, 0, length) != length)
                    {
                        return false;
                    }
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        if (length < 6)
                        {
                            return false;
                        }
                        Height = (data[1] << 8) | data[2];
                        Width = (data[3] << 8) | data[4];
                        ComponentCount = data[5];
                    }
                    else if (marker == 0xEE && length >= 5 && data[0] == 'A' && data[1] == 'd' && data[2] == 'o' && data[3] == 'b' && data[4] == 'e')
                    {
                        HasAdobeMarker = true;
                    }
                    else if (marker == 0xE1 && length >= 14 && data[0] == 'E' && data[1] == 'x' && data[2] == 'i' && data[3] == 'f')
                    {
                        ReadExifOrientation(data, 6);
                    }
                }
            }
            finally
            {
                stream.Position = start;
            }
        }

        private int ReadUInt16()
        {
            int high = stream.ReadByte();
            int low = stream.ReadByte();
            return high < 0 || low < 0 ? 0 : (high << 8) | low;
        }

        private void ReadExifOrientation(byte[] data, int tiff)
        {
            bool little = data[tiff] == 'I';
            Func<int, int> u16 = at => little ? data[at] | (data[at + 1] << 8) : (data[at] << 8) | data[at + 1];
            Func<int, int> u32 = at => little ? u16(at) | (u16(at + 2) << 16) : (u16(at) << 16) | u16(at + 2);
            int directory = tiff + u32(tiff + 4);
            if (directory + 2 > data.Length)
            {
                return;
            }
            int entries = u16(directory);
            for (int i = 0; i < entries; i++)
            {
                int entry = directory + 2 + i * 12;
                if (entry + 12 > data.Length)
                {
                    return;
                }
                if (u16(entry) == 0x0112)
                {
                    int value = u16(entry + 8);
                    if (value >= 1 && value <= 8)
                    {
                        Orientation = value;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Colour model and height for decoding.
        /// </summary>
        internal void SetDecodeParameters(bool isCmyk, int height)
        {
            this.isCmyk = isCmyk;
            this.height = height;
        }

        /// <summary>
        /// Decoding the compressed samples (DCTDecode) is not available: the library passes JPEG
        /// data through unchanged when it writes files.
        /// </summary>
        internal void Decode(Mivoza.Pdf.Core.PdfStream output, bool lenient)
        {
            throw new NotSupportedException("Decoding DCT (JPEG) image samples is not supported.");
        }
    }
}
