/*
 * Wraps a rich media content dictionary and builds its asset and configuration collections. Assets
 * are set up first because each configuration's instances look up their assets while being
 * constructed.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaContent.
    /// </summary>
    public class PdfRichMediaContent
    {
        #region Fields

        private PdfCosDictionary _content;
        private PdfRichMediaConfigurationCollection _configurations;
        private PdfRichMediaAssetCollection _assets;

        #endregion Fields

        #region Constructors

        internal PdfRichMediaContent(PdfCosDictionary content)
        {
            _content = content;
            PdfCosDictionary assets = content[PdfNames.Assets] as PdfCosDictionary;

            // An existing Assets dictionary is wrapped as found; otherwise a new collection goes
            // through the Assets setter, which also stores its dictionary under Assets.
            if (assets != null)
            {
                _assets = new PdfRichMediaAssetCollection(assets);
            }

            else
            {
                Assets = new PdfRichMediaAssetCollection();
            }

            _configurations = new PdfRichMediaConfigurationCollection(this, _assets);
        }

        #endregion Constructors

        #region Internal Properties

        internal PdfCosDictionary CosDictionary
        {
            get { return _content; }
        }

        internal PdfRichMediaAssetCollection Assets
        {
            set
            {
                // Assigning null clears the field and sets the Assets entry to null, so field and
                // dictionary stay in agreement.
                _assets = value;
                if (_assets != null)
                {
                    _content[PdfNames.Assets] = _assets.CosDictionary;
                }

                else
                {
                    _content[PdfNames.Assets] = null;
                }
            }
        }
        #endregion Internal Properties
    }
}
