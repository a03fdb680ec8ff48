using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represets a abstract base class for PDF 3D entities.
    /// </summary>
    public abstract class Pdf3DEntity
    {
        #region Private fields

        private PdfCosDictionary _cosDictionary;
        
        #endregion

        #region Internal constructors

        /// <summary>
        /// Keeps the dictionary by reference, so changes write straight into the document.
        /// </summary>
        internal Pdf3DEntity(PdfCosDictionary cosDictionary)
        {
            _cosDictionary = cosDictionary;
        }

        #endregion
    }
}
