using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Wraps a rich-media settings dictionary and keeps its Activation and Deactivation entries in
    /// step with the wrapper objects held here.
    /// </summary>
    public class PdfRichMediaSettings
    {
        #region Constants
        #endregion

        #region Fields

        private PdfCosDictionary rootCancel;
        private PdfRichMediaActivation userDataSet;
        private PdfRichMediaDeactivation outputCount;

        #endregion

        #region Constructors

        public PdfRichMediaSettings()
        {
            rootCancel = new PdfCosDictionaryContainer();
            rootCancel[PdfNames.Type] = PdfNames.RichMediaSettings;
            // Assigned through the setters, not the fields, so the new objects' dictionaries are
            // written into the root dictionary.
            MediaActivation = new PdfRichMediaActivation();
            MediaDeactivation = new PdfRichMediaDeactivation();
        }

        /// <summary>
        /// An Activation or Deactivation entry that is a dictionary is wrapped as found. A missing
        /// entry, or one of another type, is replaced with a new object, and that object is written
        /// into the loaded dictionary.
        /// </summary>
        internal PdfRichMediaSettings(PdfCosDictionary rootCancel)
        {
            this.rootCancel = rootCancel;
            var cosActivation = rootCancel[PdfNames.Activation] as PdfCosDictionary;
            if (cosActivation != null)
            {
                // Set on the field directly, since the entry is already in the dictionary.
                userDataSet = new PdfRichMediaActivation(cosActivation);
            }
            else
            {
                MediaActivation = new PdfRichMediaActivation();
            }
            var cosDeactivation = rootCancel[PdfNames.Deactivation] as PdfCosDictionary;
            if (cosDeactivation != null)
            {
                outputCount = new PdfRichMediaDeactivation(cosDeactivation);
            }
            else
            {
                MediaDeactivation = new PdfRichMediaDeactivation();
            }
        }
        #endregion

        #region Properties
        internal PdfCosDictionary JoinToolbox
        {
            get { return rootCancel; }
        }

        /// <summary>
        /// Write-only. Null stores null under Activation; otherwise the value's CheckDeployment is
        /// stored.
        /// </summary>
        internal PdfRichMediaActivation MediaActivation
        {
            set
            {
                userDataSet = value;
                rootCancel[PdfNames.Activation] = userDataSet == null ? null : userDataSet.CosDictionary;
            }
        }

        internal PdfRichMediaDeactivation MediaDeactivation
        {
            set
            {
                outputCount = value;
                rootCancel[PdfNames.Deactivation] = outputCount == null ? null : outputCount.CosDictionary;
            }
        }
        #endregion

    }
}
