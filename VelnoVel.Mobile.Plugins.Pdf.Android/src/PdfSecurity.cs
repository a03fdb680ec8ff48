/*
 * Implements the securing and signing services. Each loads a PDF from the input stream, applies
 * the document extension methods, and writes the result to the output stream.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using Mivoza.Pdf;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;

namespace VelnoVel.Mobile.Plugins.Pdf
{
  internal class PdfSecurity : IPdfSecurity
  {
    /// <summary>
    /// Form fields are flattened before encryption, so the saved file holds their contents as fixed
    /// page content.
    /// </summary>
    public void SecurePdf(PdfSecurityOptions securityOptions, System.IO.Stream inputStream, System.IO.Stream outputStream)
    {
      new PdfFixedDocument(inputStream)
        .FlattenFormFields()
        .SecurePdf(securityOptions, outputStream);
    }

    public void SignPdf(PdfSignatureOptions signatureOptions, System.IO.Stream inputStream, System.IO.Stream outputStream)
    {
      new PdfFixedDocument(inputStream)
      .FillFormSignature(signatureOptions.FormFieldName, signatureOptions.ImageStream, signatureOptions.ImageType)
      .Save(outputStream);
    }
  }
}
