/*
 * Reuses the polyline annotation unchanged except for its type, which makes CreateAppearance close
 * the path.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    public class PdfPolygonAnnotation : PdfPolylineAnnotation
    {
        internal PdfPolygonAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            this.annotationType = PdfAnnotationType.Polygon;
        }
    }
}
