namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents the Cos object type.
    /// </summary>
    public enum PdfCosObjectType
    {
        /// <summary>
        /// IndirectReference is 0, so an unset object type reads as IndirectReference.
        /// </summary>
        IndirectReference,
        CosContainer,
        Cos,
        Dictionary,
        Array,
        Number,
        String,
        Name,
        Bool,
        Stream,
        Null,
    }
}
