/*
 * Represents a text form field whose value lives in the /V entry of its dictionary, with the
 * Multiline and Comb field flags and /MaxLen read for layout. Setting Text writes /V and rebuilds
 * the appearance of each widget so the drawn text follows the value.
 */
using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using NCas = Mivoza.Pdf.NetStandard;
using NGraph = Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
    /// <summary>                                                                                                                                         
    /// Represents text box form field.                                                                                                                   
    /// </summary>
    public class PdfTextBoxField : PdfField
    {
        internal PdfTextBoxField(string name, PdfCosDictionary cosDictionary, bool isKid)
            : base(name)
        {
            Type = PdfFieldType.TextBox;

            CosDictionary = cosDictionary;
            // For a kid field, parent fields are created from the dictionary, and the created
            // parent's /Parent is pointed at the dictionary's /AcroForm entry before the widgets
            // are added.
            if (isKid)
            {
                this.name = name;
                ParentCosDictionary = NCas.FormFieldHelper.CreateParentFields(CosDictionary);
                ParentCosDictionary[PdfNames.Parent] = cosDictionary[PdfNames.AcroForm];
            }

            // init certain items.
            AddWidgets();
        }

        /// <summary>
        /// Gets or sets the value of the field.
        /// </summary>
        public string Text
        {
            get { return CosDictionary.GetKeyValueAsString("/V", null); }
            set { SetFieldValue(value); }
        }

        /// <summary>
        /// Gets flag that specifies field is multiline.
        /// </summary>
        public bool Multiline
        {
            // Bit 13 of the field flags (value 4096) is the Multiline flag; Comb below is bit 25
            // (value 16777216).
            get { return (FieldFlags & 0x1000) == 0x1000; }
        }

        public bool Comb
        {
            get { return (FieldFlags & 0x1000000) == 0x1000000; }
        }

        /// <summary>
        /// Gets max length of value.
        /// </summary>
        public int MaxLength
        {
            // 0 when /MaxLen is absent.
            get { return CosDictionary.GetKeyValueAsInt("/MaxLen", 0); }
        }

        protected override void SetFieldValue(object value)
        {
            // When value is the same reference as Value, neither /V nor any appearance changes.
            if (value != this.Value)
            {
                if (value != null)
                {
                    // Non-null values are stored as strings through ToString; null is written
                    // under /V directly.
                    CosDictionary[PdfNames.V] = new PdfCosString(value.ToString());
                }
                else
                {
                    CosDictionary[PdfNames.V] = null;
                }

                // Reset appearance stream.
                for (int i = 0; i < Widgets.Count; i++)
                {
                    // Appearances are rebuilt only after /V is written, so each rebuild sees the
                    // new value.
                    Widgets[i].CreateAppearance();
                }
            }
        }
    }
}
