/*
 * Decodes a PNG stream into a PDF image stream with an optional soft mask. Read checks the
 * signature, walks the chunks, keeps the header fields, palette and transparency table in fields,
 * and appends every image-data chunk into imageData. It then inflates that data and un-filters or
 * deinterlaces it back into imageData, which is reused as both input buffer and output.
 * CreateImage must run afterwards, because it builds the color space, compressed samples and mask
 * from those fields.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Imaging.Png;

namespace Mivoza.Pdf.NetStandard
{
    internal class PngReader
    {
        private int width;

        private int height;

        private int bitDepth;

        private int colorType;

        /// <summary>
        /// Raw palette bytes, three per entry as CreateImage counts them; stays null when no
        /// palette chunk is read, and the indexed branch of CreateImage relies on it being set.
        /// </summary>
        private PdfBlockStream palette;

        /// <summary>
        /// One alpha byte per palette index; indices past its end are treated as opaque by
        /// CreateImage.
        /// </summary>
        private PdfBlockStream transparency;

        /// <summary>
        /// Holds the compressed chunk data during Read, then is emptied and refilled with decoded
        /// samples, so after Read it contains uncompressed pixel rows.
        /// </summary>
        private PdfBlockStream imageData;

        internal PngReader()
        {
            imageData = new PdfBlockStream();
        }

        internal void Read(Stream stream)
        {
            // Shared scratch buffer for chunk copying; chunk data longer than 1024 bytes is read
            // in several passes.
            byte[] buffer = new byte[1024];
            // The signature check consumes the first eight bytes, so the loop below starts at the
            // first chunk.
            if (!HasPngSignature(stream))
            {
                throw new PngDecodeException("Invalid PNG image, unknown PNG signature.");
            }
            // Decode parameters for ApplyPredictor; Columns and BitsPerComponent come from the
            // header chunk, and colors stays a local so the header can set its Value by color
            // type.
            PdfCosDictionary decodeParms = new PdfCosDictionary();
            decodeParms[PdfNames.Predictor] = new PdfCosNumber(15.0);
            PdfCosNumber colors = new PdfCosNumber(3.0);
            decodeParms[PdfNames.Colors] = colors;
            BigEndianReader reader = new BigEndianReader(stream);
            int toRead = buffer.Length;
            int bytesRead = 0;
            int interlace = 0;
            bool reading = true;
            // Each chunk is a four-byte length, a four-byte type, the data and four trailing
            // bytes; the stream must support Seek because skipped data and trailing bytes are
            // jumped over.
            while (reading)
            {
                int length = reader.ReadInt32();
                int chunkType = reader.ReadInt32();
                // A zero type, as read past the end of the data, means the terminating chunk was
                // never reached.
                if (chunkType == 0)
                {
                    throw new PngDecodeException("Invalid PNG image, missing IEND chunk.");
                }
                if (chunkType == 1229278788)
                {
                    reading = false;
                    continue;
                }
                // Only four chunk types are read; any other is skipped by seeking over its data
                // plus the four trailing bytes, and the loop continues.
                switch (chunkType)
                {
                    case 1229472850:
                        break;
                    case 1347179589:
                        break;
                    case 1951551059:
                        break;
                    default:
                        if (chunkType != 1229209940)
                        {
                            stream.Seek(length + 4, SeekOrigin.Current);
                            continue;
                        }
                        break;
                }
                switch (chunkType)
                {
                    case 1229472850:
                        // The header is read field by field: width, height, bit depth, color type,
                        // two ignored bytes, then the interlace flag.
                        width = reader.ReadInt32();
                        decodeParms[PdfNames.Columns] = new PdfCosNumber(width);
                        height = reader.ReadInt32();
                        bitDepth = reader.ReadByte();
                        decodeParms[PdfNames.BitsPerComponent] = new PdfCosNumber(bitDepth);
                        colorType = reader.ReadByte();
                        // Components per pixel for the predictor; palette images count as one
                        // because each pixel is a single index. Example: color type 6 gives 4.
                        switch (colorType)
                        {
                            case 0:
                            case 3:
                                colors.Value = 1.0;
                                break;
                            case 2:
                                colors.Value = 3.0;
                                break;
                            case 4:
                                colors.Value = 2.0;
                                break;
                            case 6:
                                colors.Value = 4.0;
                                break;
                        }
                        reader.ReadByte();
                        reader.ReadByte();
                        interlace = reader.ReadByte();
                        break;
                    case 1347179589:
                        palette = new PdfBlockStream();
                        ReadChunkData(stream, buffer, length, palette);
                        break;
                    case 1229209940:
                        {
                            // Image chunks are appended to imageData in order, since the
                            // compressed stream may be split across several chunks; a short read
                            // throws instead of leaving a gap.
                            PdfBlockStream chunkData = new PdfBlockStream();
                            while (length > 0)
                            {
                                toRead = Math.Min(length, buffer.Length);
                                bytesRead = stream.Read(buffer, 0, toRead);
                                if (bytesRead != toRead)
                                {
                                    throw new PngDecodeException("Invalid PNG image, missing chunk data.");
                                }
                                chunkData.Write(buffer, 0, toRead);
                                length -= toRead;
                            }
                            chunkData.WriteTo(imageData);
                            break;
                        }
                    case 1951551059:
                        transparency = new PdfBlockStream();
                        ReadChunkData(stream, buffer, length, transparency);
                        break;
                }
                // Skips the four trailing bytes of a chunk whose data was read.
                stream.Seek(4L, SeekOrigin.Current);
            }
            // All collected chunks are inflated as one stream, then imageData is emptied and
            // reused as the output of the predictor or deinterlacing step.
            imageData.Position = 0L;
            PdfBlockStream decoded = StreamFilters.Inflate(imageData);
            imageData.SetLength(0L, false);
            if (interlace == 0)
            {
                StreamFilters.ApplyPredictor(decoded, decodeParms, imageData);
                return;
            }
            // Bytes per whole pixel, rounded up. Example: 8-bit RGB gives (8*3+7)/8 = 3; a 4-bit
            // palette gives (4*1+7)/8 = 1.
            int bytesPerPixel = (bitDepth * (int)colors.Value + 7) / 8;
            StreamFilters.DeinterlaceAdam7(decoded, width, height, bytesPerPixel, imageData);
        }

        /// <summary>
        /// Must be called after Read, since width, height, color type, palette and decoded samples
        /// all come from it.
        /// </summary>
        internal PdfCosStream CreateImage()
        {
            PdfCosStream image = new PdfCosStream();
            image[PdfNames.Subtype] = PdfNames.Image;
            image[PdfNames.Width] = new PdfCosNumber(width);
            image[PdfNames.Height] = new PdfCosNumber(height);
            image[PdfNames.BitsPerComponent] = new PdfCosNumber(bitDepth);
            // Rewinds the decoded samples because the transparency loops and SplitAlpha read from
            // the current position.
            imageData.Position = 0L;
            PdfBlockStream alpha = null;
            switch (colorType)
            {
                case 0:
                    image[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    break;
                case 2:
                    image[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                    break;
                case 3:
                    {
                        PdfCosStream lookup = new PdfCosStream();
                        lookup.InternalStream = StreamFilters.Deflate(palette);
                        lookup[PdfNames.Filter] = PdfNames.FlateDecode;
                        PdfCosArray colorSpace = new PdfCosArray();
                        colorSpace.Add(PdfNames.Indexed);
                        colorSpace.Add(PdfNames.DeviceRGB);
                        // Highest palette index, from three bytes per entry. Example: a 48-byte
                        // palette holds 16 entries, giving 15.
                        colorSpace.Add(new PdfCosNumber(palette.Length / 3 - 1));
                        colorSpace.Add(lookup);
                        image[PdfNames.ColorSpace] = colorSpace;
                        if (transparency != null)
                        {
                            alpha = new PdfBlockStream();
                            byte[] alphaValues = transparency.ToArray();
                            int depth = bitDepth;
                            // Alpha for a palette image comes from looking up each pixel's index
                            // in the transparency table; only 8-bit and 4-bit indices are expanded
                            // here, and an index past the table gives 255.
                            if (depth != 4)
                            {
                                if (depth == 8)
                                {
                                    // At 8 bits each pixel is one byte, so width*height bytes are
                                    // read.
                                    for (int j = 0; j < width * height; j++)
                                    {
                                        int paletteIndex = imageData.ReadByte();
                                        if (paletteIndex >= 0 && paletteIndex < alphaValues.Length)
                                        {
                                            alpha.WriteByte(alphaValues[paletteIndex]);
                                        }
                                        else
                                        {
                                            alpha.WriteByte(byte.MaxValue);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // At 4 bits each byte packs two indices, high nibble first; for an
                                // odd width the low nibble of each row's last byte is not used.
                                // Example: width 5 reads 3 bytes per row and writes 5 alpha
                                // values.
                                for (int row = 0; row < height; row++)
                                for (int i = 0; i < width; i += 2)
                                {
                                    int packed = imageData.ReadByte();
                                    int paletteIndex = (packed >> 4) & 0xF;
                                    if (paletteIndex >= 0 && paletteIndex < alphaValues.Length)
                                    {
                                        alpha.WriteByte(alphaValues[paletteIndex]);
                                    }
                                    else
                                    {
                                        alpha.WriteByte(byte.MaxValue);
                                    }
                                    if (i + 1 >= width)
                                    {
                                        continue;
                                    }
                                    paletteIndex = packed & 0xF;
                                    if (paletteIndex >= 0 && paletteIndex < alphaValues.Length)
                                    {
                                        alpha.WriteByte(alphaValues[paletteIndex]);
                                    }
                                    else
                                    {
                                        alpha.WriteByte(byte.MaxValue);
                                    }
                                }
                            }
                            // Both streams are rewound so the mask and the image are compressed
                            // from their start.
                            alpha.Position = 0L;
                            imageData.Position = 0L;
                        }
                        break;
                    }
                case 4:
                    alpha = new PdfBlockStream();
                    // SplitAlpha returns a new stream of color samples only, which replaces
                    // imageData, and fills alpha with one byte per pixel.
                    imageData = SplitAlpha(imageData, alpha);
                    image[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                    break;
                case 6:
                    alpha = new PdfBlockStream();
                    imageData = SplitAlpha(imageData, alpha);
                    image[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
                    break;
            }
            image[PdfNames.Filter] = PdfNames.FlateDecode;
            image.InternalStream = StreamFilters.Deflate(imageData);
            // No soft mask is attached when alpha is empty, which includes images whose alpha
            // values were all 255, since SplitAlpha empties the alpha stream then.
            if (alpha != null && alpha.Length > 0)
            {
                // The mask is 8 bits per pixel in DeviceGray, matching the one alpha byte per
                // pixel written above.
                PdfCosStream softMask = new PdfCosStream();
                softMask[PdfNames.Width] = new PdfCosNumber(width);
                softMask[PdfNames.Height] = new PdfCosNumber(height);
                softMask[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
                softMask[PdfNames.Filter] = PdfNames.FlateDecode;
                softMask[PdfNames.Subtype] = PdfNames.Image;
                softMask[PdfNames.ColorSpace] = PdfNames.DeviceGray;
                softMask.InternalStream = StreamFilters.Deflate(alpha);
                image[PdfNames.SMask] = softMask;
            }
            return image;
        }

        /// <summary>
        /// Reads one interleaved row at a time, writing color bytes to a new stream and alpha bytes
        /// to the alpha stream. Example: 8-bit RGBA at width 10 reads 40-byte rows and writes
        /// 30-byte color rows plus 10 alpha bytes.
        /// </summary>
        private PdfBlockStream SplitAlpha(Stream source, Stream alpha)
        {
            PdfBlockStream colorData = new PdfBlockStream();
            bool hasTransparency = false;
            // Color type 4 has one gray component plus alpha; any other type reaching here is
            // treated as three components plus alpha.
            int components = (colorType != 4) ? 3 : 1;
            int inputRowLength = (components + 1) * width * bitDepth / 8;
            int outputRowLength = components * width * bitDepth / 8;
            byte[] inputRow = new byte[inputRowLength];
            byte[] outputRow = new byte[outputRowLength];
            byte alphaValue = byte.MaxValue;
            while (source.Read(inputRow, 0, inputRow.Length) > 0)
            {
                // Copies each pixel's color bytes and drops its alpha bytes; offsets scale with
                // bitDepth, so 16-bit samples move two bytes per component.
                for (int i = 0; i < width; i++)
                {
                    Array.Copy(inputRow, i * (components + 1) * bitDepth / 8, outputRow, i * components * bitDepth / 8, components * bitDepth / 8);
                }
                if (alpha != null)
                {
                    for (int j = 0; j < width; j++)
                    {
                        if (bitDepth == 8)
                        {
                            alphaValue = inputRow[j * (components + 1) + components];
                        }
                        // For 16-bit alpha only the high byte is kept, so the mask stays at 8 bits
                        // per pixel.
                        if (bitDepth == 16)
                        {
                            byte highByte = inputRow[j * (components + 1) * 16 / 8 + components * 16 / 8];
                            byte lowByte = inputRow[j * (components + 1) * 16 / 8 + components * 16 / 8 + 1];
                            alphaValue = highByte;
                        }
                        alpha.WriteByte(alphaValue);
                        if (alphaValue != byte.MaxValue)
                        {
                            hasTransparency = true;
                        }
                    }
                }
                colorData.Write(outputRow, 0, outputRow.Length);
            }
            // When every alpha value was 255 the alpha stream is emptied, which CreateImage reads
            // as no mask needed.
            if (!hasTransparency)
            {
                alpha.SetLength(0L);
            }
            colorData.Position = 0L;
            return colorData;
        }

        /// <summary>
        /// Copies up to length bytes into target, stopping early if the stream ends.
        /// </summary>
        private static void ReadChunkData(Stream stream, byte[] buffer, int length, Stream target)
        {
            while (length > 0)
            {
                int read = stream.Read(buffer, 0, Math.Min(length, buffer.Length));
                if (read <= 0)
                {
                    break;
                }
                target.Write(buffer, 0, read);
                length -= read;
            }
        }

        /// <summary>
        /// Compares the first eight bytes with the fixed PNG signature; the stream is left
        /// positioned after the bytes read, which Read relies on.
        /// </summary>
        internal static bool HasPngSignature(Stream stream)
        {
            byte[] signature = new byte[8];
            stream.Read(signature, 0, 8);
            if (signature[0] == 137 && signature[1] == 80 && signature[2] == 78 && signature[3] == 71 && signature[4] == 13 && signature[5] == 10 && signature[6] == 26)
            {
                return signature[7] == 10;
            }
            return false;
        }
    }
}
