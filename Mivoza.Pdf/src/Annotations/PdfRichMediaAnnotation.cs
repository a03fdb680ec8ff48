/*
 * Wraps a rich media annotation dictionary. The constructor makes sure /RichMediaSettings exists,
 * creating and storing an empty settings dictionary when it is missing. It also reads the optional
 * /RichMediaContent and the icon stream under /MK /I. CreateAppearance works in one of two modes.
 * For a standard appearance it draws the icon stretched over the annotation's size, or clears the
 * appearance when there is no icon. For an appearance that already existed, it only refreshes
 * /Matrix.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a rich media annotation that can display multimedia content in a PDF document.
    /// </summary>
    public class PdfRichMediaAnnotation : PdfAnnotation
    {
        private PdfRichMediaSettings richMediaSettings;
        /// <summary>
        /// Null when the dictionary has no /RichMediaContent.
        /// </summary>
        private PdfRichMediaContent richMediaContent;
        private PdfFormXObject icon;

        internal PdfRichMediaAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            this.annotationType = PdfAnnotationType.RichMedia;

            PdfCosDictionary richMediaSettingsDictionary = AnnotationDictionary[PdfNames.RichMediaSettings] as PdfCosDictionary;
            if (richMediaSettingsDictionary != null)
            {
                this.richMediaSettings = new PdfRichMediaSettings(richMediaSettingsDictionary);
            }
            else
            {
                this.richMediaSettings = new PdfRichMediaSettings();
                // Writes the new settings back so later edits through richMediaSettings land in
                // the annotation dictionary.
                AnnotationDictionary[PdfNames.RichMediaSettings] = this.richMediaSettings.CosDictionary;
            }

            PdfCosDictionary richMediaContentDictionary = AnnotationDictionary[PdfNames.RichMediaContent] as PdfCosDictionary;
            if (richMediaContentDictionary != null)
            {
                this.richMediaContent = new PdfRichMediaContent(richMediaContentDictionary);
            }

            PdfCosDictionary mkDictionary = AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
            if (mkDictionary != null)
            {
                PdfCosStream iconStreamContainer = mkDictionary[PdfNames.I] as PdfCosStream;
                if (iconStreamContainer != null)
                {
                    this.icon = new PdfFormXObject(iconStreamContainer);
                }
            }
            
            // An appearance already present after base construction marks it as non-standard, so
            // CreateAppearance will keep its content and only adjust its matrix.
            if (this.appearance != null)
            {
                this.isStandardAppearance = false;
            }
        }

        internal override void CreateAppearance()
        {
            if (this.isStandardAppearance)
            {
                if (this.icon != null)
                {
                    double width = 0;
                    double height = 0;

                    // Size comes from Rectangle, then VisualRectangle, and falls back to 0×0 when
                    // both are null.
                    if (Rectangle != null)
                    {
                        width = Rectangle.Width;
                        height = Rectangle.Height;
                    }
                    else if (VisualRectangle != null)
                    {
                        width = VisualRectangle.Width;
                        height = VisualRectangle.Height;
                    }

                    PdfAnnotationAppearance normalAppearance = new PdfAnnotationAppearance(width, height);
                    normalAppearance.Graphics.DrawFormXObject(this.icon, 0, 0, normalAppearance.Width, normalAppearance.Height);

                    this.NormalAppearance = normalAppearance;
                }
                else
                {
                    // A standard appearance with no icon is cleared instead of being left stale.
                    this.NormalAppearance = null;
                }
            }
            else //update appearance matrix
            {
                // The existing content stream is kept; only its matrix is reset for the current
                // rotation.
                PdfCosArray matrix = this.GetUnrotateMatrix();
                this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            }
        }
    }
}
