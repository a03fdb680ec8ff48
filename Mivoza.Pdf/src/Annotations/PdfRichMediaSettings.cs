/*
 * Wraps a RichMediaSettings dictionary and makes sure it ends up with Activation and Deactivation
 * entries. The public constructor builds a new dictionary of that type with default activation and
 * deactivation objects. The internal constructor wraps an existing dictionary. It keeps entries
 * that are dictionaries and replaces a missing or non-dictionary entry with a default. The
 * write-only setters keep each field and its dictionary entry in step.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRichMediaSettings
    {
        #region Constants
        #endregion

        #region Fields

        private PdfCosDictionary cosDictionary;
        private PdfRichMediaActivation activation;
        private PdfRichMediaDeactivation deactivation;

        #endregion

        #region Constructors

        public PdfRichMediaSettings()
        {
            cosDictionary = new PdfCosDictionaryContainer();
            cosDictionary[PdfNames.Type] = PdfNames.RichMediaSettings;
            MediaActivation = new PdfRichMediaActivation();
            MediaDeactivation = new PdfRichMediaDeactivation();
        }

        internal PdfRichMediaSettings(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
            var cosActivation = cosDictionary[PdfNames.Activation] as PdfCosDictionary;
            if (cosActivation != null)
            {
                // An existing entry is wrapped without the setter because the dictionary already
                // holds it.
                activation = new PdfRichMediaActivation(cosActivation);
            }
            else
            {
                // Going through the setter also stores the new default's dictionary under
                // Activation.
                MediaActivation = new PdfRichMediaActivation();
            }
            var cosDeactivation = cosDictionary[PdfNames.Deactivation] as PdfCosDictionary;
            if (cosDeactivation != null)
            {
                deactivation = new PdfRichMediaDeactivation(cosDeactivation);
            }
            else
            {
                MediaDeactivation = new PdfRichMediaDeactivation();
            }
        }
        #endregion

        #region Properties
        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
        }

        /// <summary>
        /// Write-only. Null stores null under Activation; otherwise the value's CosDictionary is
        /// stored.
        /// </summary>
        internal PdfRichMediaActivation MediaActivation
        {
            set
            {
                activation = value;
                cosDictionary[PdfNames.Activation] = activation == null ? null : activation.CosDictionary;
            }
        }

        /// <summary>
        /// Same rule as MediaActivation: null stores null under Deactivation, otherwise the value's
        /// CosDictionary is stored.
        /// </summary>
        internal PdfRichMediaDeactivation MediaDeactivation
        {
            set
            {
                deactivation = value;
                cosDictionary[PdfNames.Deactivation] = deactivation == null ? null : deactivation.CosDictionary;
            }
        }
        #endregion

    }
}
