/*
 * Draws the visible appearance of a signature field from the signature's contact info, reason,
 * location and signing time. Up to four text lines in 10-point Helvetica go into a form XObject as
 * wide as the widest line. That form and one with no drawing of its own are layered in a 100 by
 * 100 form, and the result is scaled onto the widget's upright box. Nothing is drawn while the
 * field has no signature.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.NetStandard;
using System.Globalization;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents signature form field widget.
    /// </summary>
    public class PdfSignatureWidget : PdfFieldWidget
    {
        /// <summary>
        /// Wraps an existing widget dictionary; the appearance is built later by CreateAppearance
        /// from the field's signature data.
        /// </summary>
        internal PdfSignatureWidget(PdfCosDictionary cosDictionary) : base(cosDictionary) { }

        internal PdfSignatureField PdfSignatureFieldTemplate
        {
            get { return Field as PdfSignatureField; }
        }

        /// <summary>
        /// Builds the normal appearance of the widget.
        /// </summary>
        internal override void CreateAppearance()
        {
            if (PdfSignatureFieldTemplate.Signature == null)
            {
                return;
            }

            PdfStandardRectangle pdfRectangle = Rectangle;
            // For quarter turns, width and height are swapped so the appearance is built upright;
            // GetUnrotateMatrix then maps it back onto the rotated rectangle.
            int rotation = Rotation;
            double width = pdfRectangle.Width;
            double height = pdfRectangle.Height;

            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:                    
                    double tmp = width;
                    width = height;
                    height = tmp;                  
                    break;

            }            

            NormalAppearance = new PdfAnnotationAppearance(width, height);

            // A zero-sized box keeps the empty appearance just assigned and skips all drawing.
            if (width == 0 || height == 0)
            {
                return;
            }

            // apply matrix
            PdfCosArray matrix = GetUnrotateMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            
            // create font.
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

            // create brush.
            PdfBrush brush = new PdfBrush(TextColor != null ? TextColor : new PdfRgbColor(0, 0, 0));

            // create strings.
            String d0 = String.IsNullOrEmpty(PdfSignatureFieldTemplate.Signature.ContactInfo) ? "" : "Digitally signed by " + PdfSignatureFieldTemplate.Signature.ContactInfo;
            // Each label is empty when its value is empty, and an empty label takes no line below.
            String d1 = String.IsNullOrEmpty(PdfSignatureFieldTemplate.Signature.Reason) ? "" : "Reason: " + PdfSignatureFieldTemplate.Signature.Reason;
            String d2 = String.IsNullOrEmpty(PdfSignatureFieldTemplate.Signature.Location) ? "" : "Location: " + PdfSignatureFieldTemplate.Signature.Location;
            String d3 = "";

            // The signing time comes from the /M entry, parsed by StringHelper.ParseDate and
            // printed with the invariant culture; without a string there, the fourth line is
            // skipped.
            PdfCosString signingTime = PdfSignatureFieldTemplate.Signature.SignatureDictionary[PdfNames.M] as PdfCosString;
            if (signingTime != null)
            {
                d3 = string.Format(CultureInfo.InvariantCulture, "{0}", StringHelper.ParseDate(signingTime.Value));
            }

            double d0Width = font.GetTextWidth(d0);
            double d1Width = font.GetTextWidth(d1);
            double d2Width = font.GetTextWidth(d2);
            double d3Width = font.GetTextWidth(d3);
            // The width is the widest of the four lines plus 2 points: widths 80, 60, 95 and 70
            // give 97.
            double n0n2Width = Math.Max(Math.Max(Math.Max(d0Width, d1Width), d2Width), d3Width) + 2;

            // create n0
            PdfFormXObject n0 = new PdfFormXObject(n0n2Width, 40);
            n0.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n2");

            // Lines start 1 point from the origin and move 10 points for each line drawn, so the
            // lines present pack without gaps; four lines start at 1, 11, 21 and 31.
            double d0n2Top = 1;
            if (d0 != "")
            {
                n0.Graphics.DrawString(d0, font, brush, 1, d0n2Top);
                d0n2Top += 10;
            }

            if (d1 != "")
            {
                n0.Graphics.DrawString(d1, font, brush, 1, d0n2Top);
                d0n2Top += 10;
            }

            if (d2 != "")
            {
                n0.Graphics.DrawString(d2, font, brush, 1, d0n2Top);
                d0n2Top += 10;
            }

            if (d3 != "")
            {
                n0.Graphics.DrawString(d3, font, brush, 1, d0n2Top);
                d0n2Top += 10;
            }

            // create n2
            PdfFormXObject n2 = new PdfFormXObject(n0n2Width, 40);
            n2.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n0");

            // Both forms are stretched to fill the 100 by 100 form, and that form is stretched to
            // the widget box, so the text scale depends on the box's size and aspect ratio.
            PdfFormXObject n11 = new PdfFormXObject(100, 100);
            n11.Graphics.DrawFormXObject(n2, 0, 0, n11.Width, n11.Height);
            n11.Graphics.DrawFormXObject(n0, 0, 0, n11.Width, n11.Height);

            appearance.Graphics.DrawFormXObject(n11, 0, 0, width, height);
        }
    }
}
