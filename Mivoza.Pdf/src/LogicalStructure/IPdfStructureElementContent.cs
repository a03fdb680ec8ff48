using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents structure element content.
    /// </summary>
    public interface IPdfStructureElementContent
    {
        /// <summary>
        /// Exposes the Cos-level object behind a structure element's content.
        /// </summary>
        PdfCosObject CosContent { get; }
    }
}
