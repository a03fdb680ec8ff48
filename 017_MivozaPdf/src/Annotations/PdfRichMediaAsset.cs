using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// PdfRichMediaAsset.
    /// </summary>
    public class PdfRichMediaAsset
    {
        #region Fields

        private PathStream _file;

        #endregion Fields

        #region Constructors
        
        /// <summary>
        /// The name is set through AssetName, so a null or empty name throws.
        /// </summary>
        internal PdfRichMediaAsset(string assetName, PdfCosDictionary file)
        {
            _file = new PathStream(file);
            AssetName = assetName;
        }

        #endregion Constructors

        #region Internal Properties

        internal PathStream FileSpecification
        {
            get { return _file; }
        }

        #endregion Internal Properties

        #region Public Properties

        /// <summary>
        /// Name of the asset.
        /// </summary>
        public string AssetName
        {
            get { return _file.JoinToolbox; }
            set 
            {
                // Both null and empty are rejected with ArgumentNullException.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("AssetName cannot be empty.");
                }

                _file.JoinToolbox = value; 
            }
        }

        #endregion Public Properties
    }
}
