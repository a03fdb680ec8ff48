/*
 * Contract for signing or securing a PDF read from one stream and written to another.
 */
using System.IO;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public interface IPdfSecurity
    {
        void SignPdf(PdfSignatureOptions signatureOptions, Stream inputStream, Stream outputStream);
        void SecurePdf(PdfSecurityOptions securityOptions, Stream inputStream, Stream outputStream);
    }
}
