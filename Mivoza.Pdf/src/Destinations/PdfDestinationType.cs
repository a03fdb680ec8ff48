namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Specifies the destination type.
    /// </summary>
    public enum PdfDestinationType
    {
        /// <summary>
        /// PageDestination is 0, so it is the value an unset destination type takes.
        /// </summary>
        PageDestination,
        PageNumberDestination,
        NamedDestination,
    }
}
