using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a PDF image.
    ///</summary>
    public class PdfImage
    {
        PdfCosStream cosImage;

        PdfImageOrientation orientation;

        /// <summary>
        /// PDF color space object.
        /// </summary>
        protected PdfColorSpace colorSpace;

        PdfImageMask imageMask;

        PdfStructureElement structureElement;

        internal PdfImage()
        {
            cosImage = new PdfCosStream();
            cosImage[PdfNames.Subtype] = PdfNames.Image;
            orientation = PdfImageOrientation.TopLeft;
        }

        internal PdfCosStream CosImage
        {
            get
            {
                return cosImage;
            }
            set
            {
                cosImage = value;
            }
        }

        ///<summary>
        ///The orientation of the image.
        ///</summary>
        public PdfImageOrientation Orientation
        {
            get
            {
                return orientation;
            }
            internal set
            {
                orientation = value;
            }
        }

        ///<summary>
        ///The logical width of the image.
        ///</summary>
        public int LogicalWidth
        {
            get
            {
                if (orientation == PdfImageOrientation.TopLeft || orientation == PdfImageOrientation.TopRight || orientation == PdfImageOrientation.BottomLeft || orientation == PdfImageOrientation.BottomRight)
                {
                    return Width;
                }
                return Height;
            }
        }

        ///<summary>
        ///The logical height of the image.
        ///</summary>
        public int LogicalHeight
        {
            get
            {
                if (orientation == PdfImageOrientation.TopLeft || orientation == PdfImageOrientation.TopRight || orientation == PdfImageOrientation.BottomLeft || orientation == PdfImageOrientation.BottomRight)
                {
                    return Height;
                }
                return Width;
            }
        }

        ///<summary>
        ///The width of the image.
        ///</summary>
        public virtual int Width
        {
            get
            {
                return cosImage.GetKeyValueAsInt("/Width", 0);
            }
            set
            {
            }
        }

        ///<summary>
        ///The height of the image.
        ///</summary>
        public virtual int Height
        {
            get
            {
                return cosImage.GetKeyValueAsInt("/Height", 0);
            }
            set
            {
            }
        }

        ///<summary>
        ///Represents color space in which the color of the image is defined.
        ///</summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                colorSpace = value;
                if (colorSpace != null)
                {
                    CosImage[PdfNames.ColorSpace] = colorSpace.CosColorSpace;
                }
                else
                {
                    CosImage[PdfNames.ColorSpace] = null;
                }
            }
        }

        ///<summary>
        ///The number of bits per color component.
        ///</summary>
        public int BitsPerComponent
        {
            get
            {
                return CosImage.GetKeyValueAsInt("/BitsPerComponent", 0);
            }
        }

        ///<summary>
        ///Represents either soft or stencil mask image.
        ///</summary>
        public PdfImageMask Mask
        {
            set
            {
                cosImage[PdfNames.Mask] = null;
                cosImage[PdfNames.SMask] = null;
                imageMask = value;
                if (imageMask != null)
                {
                    PdfCosObject pdfCosObject = imageMask.ToCosObject();
                    if (pdfCosObject != null)
                    {
                        if (imageMask is PdfSoftMask)
                        {
                            cosImage[PdfNames.SMask] = pdfCosObject;
                        }
                        else
                        {
                            PdfCosStream pdfCosStream = pdfCosObject as PdfCosStream;
                            if (pdfCosStream != null)
                            {
                                pdfCosStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
                                pdfCosStream[PdfNames.ColorSpace] = null;
                            }
                            cosImage[PdfNames.Mask] = pdfCosObject;
                        }
                    }
                }
            }
        }

        ///<summary>
        ///If tagging is enabled, gets <see cref="PdfStructureElement"/> object which represents the structure element containing this image as a content item.
        ///</summary>
        public PdfStructureElement StructureElement
        {
            get
            {
                return structureElement;
            }
        }
    }
}
