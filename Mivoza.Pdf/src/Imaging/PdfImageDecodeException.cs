/*
 * Exception for failed image decoding, passing only a message to its PdfException base.
 */
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging
{
    public class PdfImageDecodeException : PdfException
    {
        public PdfImageDecodeException(string message)
            : base(message)
        {
        }
    }
}
