/*
 * PNG-specific decode failure, catchable on its own or as a PdfImageDecodeException.
 */
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Imaging.Png
{
    public class PngDecodeException : PdfImageDecodeException
    {
        public PngDecodeException(string message)
            : base(message)
        {
        }
    }
}
