/*
 * Adds opacity to markup annotations. Opacity reads /CA, defaults to 1.0 and clamps the value into
 * 0 to 1, so -0.2 gives 0 and 1.5 gives 1. Subclasses such as the polyline use it when building
 * appearances.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.Annotations
{
    public class PdfMarkupAnnotation : PdfAnnotation
    {

        internal PdfMarkupAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {

        }

        public virtual double Opacity
        {
            get
            {
                double opacity = AnnotationDictionary.GetKeyValueAsDouble("/CA", 1.0);

                if (opacity > 1.0)
                {
                    opacity = 1.0;
                }
                if (opacity < 0.0)
                {
                    opacity = 0.0;
                }

                return opacity;
            }
        }

    }
}
