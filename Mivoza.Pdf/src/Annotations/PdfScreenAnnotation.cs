/*
 * Wraps a screen annotation. The constructor links an /A dictionary to a RenditionAction that
 * points back to this annotation. It reads the icon stream under /MK /I and marks any existing
 * appearance as non-standard. CreateAppearance either draws the icon stretched over the
 * annotation's size, clears the standard appearance when there is no icon, or, for an existing
 * appearance, only refreshes its /Matrix.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a screen annotation that specifies a region of a page upon which media clips may be played and action.
    /// </summary>
    public class PdfScreenAnnotation : PdfAnnotation
    {
        /// <summary>
        /// Null when the dictionary has no /A dictionary.
        /// </summary>
        RenditionAction action;
        PdfFormXObject icon;

        internal PdfScreenAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            PdfCosDictionary actionDictionary = cosDictionary[PdfNames.A] as PdfCosDictionary;
            if (actionDictionary != null)
            {
                action = new RenditionAction(actionDictionary);
                // Back-reference so the action can reach the screen annotation it belongs to.
                action.ScreenAnnotation = this;
            }

            PdfCosDictionary mkDictionary = cosDictionary[PdfNames.MK] as PdfCosDictionary;
            if (mkDictionary != null)
            {
                PdfCosStream iconStreamContainer = mkDictionary[PdfNames.I] as PdfCosStream;
                if (iconStreamContainer != null)
                {
                    this.icon = new PdfFormXObject(iconStreamContainer);
                }
            }

            // An appearance present after base construction is treated as non-standard and is
            // never redrawn from the icon.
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
                    this.NormalAppearance = null;
                }
            }
            else //update appearance matrix
            {
                // Keeps the existing content and recomputes only the matrix for the current
                // rotation.
                PdfCosArray matrix = this.GetUnrotateMatrix();
                this.appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            }
        }
    }
}
