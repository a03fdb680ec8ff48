/*
 * Wraps an annotation dictionary as a sound annotation, making sure on construction that the
 * dictionary carries a /Sound stream marked with /Type /Sound. Assigning a normal appearance
 * writes it under /AP /N and resizes the annotation's visual rectangle to the appearance's width
 * and height. Once the annotation is on a page, it also rewrites /Rect from that rectangle.
 * Assigning null removes /AP.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a sound annotation that encapsulates a sound recording.
    /// </summary>
    public class PdfSoundAnnotation : PdfMarkupAnnotation
    {
        private PdfCosStream soundStream;

        internal PdfSoundAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {
            annotationType = PdfAnnotationType.Sound;
            soundStream = AnnotationDictionary[PdfNames.Sound] as PdfCosStream;
            // A missing /Sound entry, or one that is not a stream, is replaced by a new empty
            // stream, so soundStream is never null after construction.
            if (soundStream == null)
            {
                soundStream = new PdfCosStream();
                AnnotationDictionary[PdfNames.Sound] = soundStream;
            }
            soundStream[PdfNames.Type] = PdfNames.Sound;
        }

        /// <summary>
        /// Gets or sets an appearance stream to be used in the normal painting state.
        /// </summary> 
        public override PdfAnnotationAppearance NormalAppearance
        {
            get
            {
                return appearance;
            }
            set
            {
                // Assigning the same appearance again does nothing, leaving /AP and /Rect
                // untouched.
                if (appearance != value)
                {
                    appearance = value;
                    if (appearance != null)
                    {
                        PdfCosDictionary parent = new PdfCosDictionary();
                        parent[PdfNames.N] = appearance.ContentStreamContainer;
                        AnnotationDictionary[PdfNames.AP] = parent;
                        isStandardAppearance = false;
                        Mivoza.Pdf.Graphics.PdfVisualRectangle visualRect = VisualRectangle;
                        if (visualRect != null)
                        {
                            visualRect.Width = appearance.Width;
                            visualRect.Height = appearance.Height;
                            // Converting to standard coordinates needs the page, so without one
                            // /Rect keeps its previous value even though the visual rectangle was
                            // resized.
                            if (page != null)
                            {
                                Mivoza.Pdf.Graphics.PdfStandardRectangle screen = NetStandard.PageCoordinates.VisualRectangleToStandard(visualRect, page);
                                AnnotationDictionary[PdfNames.Rect] = screen.CosArray;
                            }
                        }
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }
    }
}
