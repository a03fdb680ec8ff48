using System;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a soft mask image.
    ///</summary>
    public class PdfSoftMask : PdfStencilMask
    {
        ///<summary>
        ///Creates a new instance of a soft mask image from an existing image.
        ///</summary>
        ///<param name="sourceImage">The source of an soft mask image. The only allowed imade data are 8 bits pre component gray encoded unsigned integers.</param>
        public PdfSoftMask(PdfImage sourceImage)
        {
            if (sourceImage == null)
            {
                throw new ArgumentNullException("Source image cannot be null.");
            }
            if (sourceImage.ColorSpace == null)
            {
                throw new ArgumentNullException("Source image colorspace cannot be null.");
            }
            if (sourceImage.BitsPerComponent != 8 || sourceImage.ColorSpace.ColorComponentCount != 1)
            {
                throw new ArgumentOutOfRangeException("sourceImage", "Soft masks can be created only from 8bpp images.");
            }
            sourceImage.ColorSpace = new PdfGrayColorSpace();
            maskObject = sourceImage.CosImage;
        }
    }
}
