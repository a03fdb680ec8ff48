/*
 * TIFF-specific decode failure, catchable on its own or as a PdfImageDecodeException.
 */
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Imaging.Tiff
{
    public class TiffDecodeException : PdfImageDecodeException
    {
        public TiffDecodeException(string message)
            : base(message)
        {
        }
    }
}
