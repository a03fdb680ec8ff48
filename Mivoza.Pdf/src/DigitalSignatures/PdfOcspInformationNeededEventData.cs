namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Handles the selection of custom OCSP data.
    /// </summary>
    /// <param name="eventData">An object that contains the event data.</param>
    public delegate void OcspInformationNeeded(PdfOcspEventData eventData);
}
