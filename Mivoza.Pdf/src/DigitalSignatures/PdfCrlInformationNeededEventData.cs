namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Handles the selection of custom CRL data.
    /// </summary>
    /// <param name="eventData">An object that contains the event data.</param>
    public delegate void CrlInformationNeeded(PdfCrlEventData eventData);
}
