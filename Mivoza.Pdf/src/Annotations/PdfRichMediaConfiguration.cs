/*
 * Wraps a rich media configuration dictionary and builds its instance collection at once, passing
 * along the asset collection so each instance can match its asset; building the collection adds an
 * empty Instances array when none is present.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaConfiguration.
    /// </summary>
    public class PdfRichMediaConfiguration
    {
        #region Fields

        private PdfCosDictionary _root;
        private PdfRichMediaInstanceCollection _instances;

        #endregion Fields

        #region Constructors

        internal PdfRichMediaConfiguration(PdfCosDictionary root, PdfRichMediaAssetCollection assets)
        {
            _root = root;
            _instances = new PdfRichMediaInstanceCollection(this, assets);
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
