/*
 * Represents a CalGray color space built from a COS array, setting its type and reporting one
 * component per color.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCalGrayColorSpace : PdfColorSpace
    {
        internal PdfCalGrayColorSpace(PdfCosArray array)
            : base(array)
        {
            type = PdfColorSpaceType.CalGray;
        }

        public override int ColorComponentCount
        {
            get
            {
                return 1;
            }
        }
    }
}
