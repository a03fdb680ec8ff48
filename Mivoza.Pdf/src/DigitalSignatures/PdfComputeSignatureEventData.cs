namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Handles the CMS signature computation.
    /// </summary>
    /// <param name="digitalSignature">The object which initiated the event.</param>
    /// <param name="eventData">An object that contains the event data.</param>
    public delegate void ComputeSignature(PdfCmsDigitalSignature digitalSignature, PdfComputeSignatureEventData eventData);
}
