/*
 * Wraps a rich media deactivation dictionary: the public constructor builds one with only a
 * condition of XD and its type, and the internal one keeps a dictionary read from a document
 * unchanged.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaDeactivation.
    /// </summary>
    public class PdfRichMediaDeactivation
    {
        #region Fields

        private PdfCosDictionary _root;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Create an instance of pdf rich media deactivation.
        /// </summary>
        public PdfRichMediaDeactivation()
        {
            // Unlike activation, no presentation entry is added; only Condition and Type are set.
            _root = new PdfCosDictionary();
            _root[PdfNames.Condition] = PdfNames.XD;
            _root[PdfNames.Type] = PdfNames.RichMediaDeactivation;
        }

        internal PdfRichMediaDeactivation(PdfCosDictionary root)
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
