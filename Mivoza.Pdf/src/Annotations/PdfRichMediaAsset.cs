/*
 * Pairs an asset name with a file specification built over a given file dictionary; the name has
 * no field of its own and lives in the specification's file name.
 */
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

        private PdfFileSpecification _file;

        #endregion Fields

        #region Constructors
        
        internal PdfRichMediaAsset(string assetName, PdfCosDictionary file)
        {
            _file = new PdfFileSpecification(file);
            AssetName = assetName;
        }

        #endregion Constructors

        #region Internal Properties

        internal PdfFileSpecification FileSpecification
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
            get { return _file.FileName; }
            // A null or empty name throws before anything is written. The constructor also goes
            // through this setter, so creating an asset overwrites the file name in the wrapped
            // dictionary.
            set 
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("AssetName cannot be empty.");
                }

                _file.FileName = value; 
            }
        }

        #endregion Public Properties
    }
}
