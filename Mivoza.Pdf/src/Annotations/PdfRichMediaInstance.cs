/*
 * Wraps a rich media instance dictionary, reading its parameters and resolving its asset against
 * the content's asset collection.
 */
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaInstance.
    /// </summary>
    public class PdfRichMediaInstance
    {
        #region Fields

        private PdfCosDictionary _root;
        private PdfRichMediaParameters _parameters;
        private PdfRichMediaAsset _asset;

        #endregion Fields

        #region Constructors

        internal PdfRichMediaInstance(PdfCosDictionary root, PdfRichMediaAssetCollection assets)
        {
            _root = root;

            // An absent or non-dictionary Params entry leaves the parameters null.
            PdfCosDictionary parameters = root[PdfNames.Params] as PdfCosDictionary;

            if (parameters != null)
            {
                _parameters = new PdfRichMediaParameters(parameters);
            }

            PdfCosDictionary assetFile = root[PdfNames.Asset] as PdfCosDictionary;

            // No break on a match, so if two assets wrap the same dictionary the later one wins.
            for (int i = 0; i < assets.Count; i++)
            {
                if (assets[i].FileSpecification.FilespecificationDictionary == assetFile)
                {
                    _asset = assets[i];
                }
            }

            // An Asset dictionary missing from the collection gets the name RichMediaAsset,
            // written into its file name; with no Asset entry the field stays null.
            if (_asset == null && assetFile != null)
            {
                _asset = new PdfRichMediaAsset("RichMediaAsset", assetFile);
            }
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
