using System;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Offset of the local time zone from UTC at a given time (for PDF and XMP dates).
    /// </summary>
    internal static class TimeZoneHelper
    {
        internal static TimeSpan GetUtcOffset(DateTime date)
        {
            return date.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(date);
        }
    }

    /// <summary>
    /// CCITT fax (Group 3/4) decoding is not available; the image data stays encoded.
    /// </summary>
    internal class CcittFaxDecoder
    {
        internal CcittFaxDecoder(Mivoza.Pdf.Core.Cos.PdfCosDictionary decodeParms)
        {
        }

        internal void Decode(System.IO.Stream input, Mivoza.Pdf.Core.PdfBlockStream output)
        {
            throw new NotSupportedException("CCITTFaxDecode is not supported.");
        }
    }

    /// <summary>
    /// JBIG2 decoding is not available; the image data stays encoded.
    /// </summary>
    internal class Jbig2Decoder
    {
        internal Jbig2Decoder(Mivoza.Pdf.Core.Cos.PdfCosDictionary decodeParms)
        {
        }

        internal void Decode(System.IO.Stream input, Mivoza.Pdf.Core.PdfBlockStream output)
        {
            throw new NotSupportedException("JBIG2Decode is not supported.");
        }
    }

    /// <summary>
    /// JPEG 2000 decoding: the codec is not part of this build, so decoding fails and the caller
    /// leaves the image empty.
    /// </summary>
    internal class Jpeg2000Decoder
    {
        internal void Decode(System.IO.Stream input, Mivoza.Pdf.Core.PdfBlockStream output, ref int components, ref int bitsPerComponent)
        {
            throw new NotSupportedException("JPXDecode is not supported.");
        }
    }
}
