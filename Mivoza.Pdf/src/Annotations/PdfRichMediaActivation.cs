/*
 * Wraps a rich media activation dictionary, either building a default one or holding one read from
 * a document; the dictionary is exposed internally so callers can place it in the file.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaActivation.
    /// </summary>
    public class PdfRichMediaActivation
    {
        #region Fields

        private PdfCosDictionary _root;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Create an instance of pdf rich media activation.
        /// </summary>
        public PdfRichMediaActivation()
        {
            // The presentation dictionary starts with the four flags false and the style set to
            // embedded; it becomes the Presentation entry of the root below.
            PdfCosDictionary PdfRichMediaPresentationStyle = new PdfCosDictionary();
            PdfRichMediaPresentationStyle[PdfNames.NavigationPane] = PdfCosBoolean.False;
            PdfRichMediaPresentationStyle[PdfNames.PassContextClick] = PdfCosBoolean.False;
            PdfRichMediaPresentationStyle[PdfNames.Toolbar] = PdfCosBoolean.False;
            PdfRichMediaPresentationStyle[PdfNames.Transparent] = PdfCosBoolean.False;
            PdfRichMediaPresentationStyle[PdfNames.Style] = PdfNames.Embedded;

            _root = new PdfCosDictionary();
            _root[PdfNames.Condition] = PdfNames.XA;
            _root[PdfNames.Presentation] = PdfRichMediaPresentationStyle;
            _root[PdfNames.Type] = PdfNames.RichMediaActivation;
        }

        /// <summary>
        /// Keeps the given dictionary as is, adding no defaults, so a parsed activation is not
        /// altered.
        /// </summary>
        internal PdfRichMediaActivation(PdfCosDictionary root)
        {
            _root = root;
        }
        #endregion Constructors

        #region Internal Properties

        internal PdfCosDictionary CosDictionary
        {
            get { return _root; }
        }
        #endregion Internal Properties
    }
}
