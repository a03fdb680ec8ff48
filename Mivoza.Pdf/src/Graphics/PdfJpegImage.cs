/*
 * Loads JPEG data into a PDF image stream that keeps the compressed bytes unchanged under the
 * DCTDecode filter. It fills /Width, /Height, /BitsPerComponent, /Decode and /ColorSpace from the
 * parsed header. The constructor adopts or copies the input stream and then parses the header from
 * that stored body. Width and Height read the stored dictionary entries, and their setters reject
 * values of zero or less.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a JPEG image.
    ///</summary>
    public class PdfJpegImage : PdfImage
    {
        ///<summary>
        ///Creates a new instanceof a JPEG image from an existing JPEG encoded stream.
        ///</summary>
        ///<param name="stream">The stream containing JPEG encoded image data.</param>
        public PdfJpegImage(Stream stream)
        {
            LoadImage(stream);
        }

        private void LoadImage(Stream stream)
        {
            CosImage = new PdfCosStream();
            CosImage[PdfNames.Subtype] = PdfNames.Image;
            // A PdfBlockStream is used as the image body directly; any other stream is copied in
            // 64 KB chunks into a new block stream and rewound so the header reader starts at byte
            // zero.
            PdfBlockStream pdfBlockStream = stream as PdfBlockStream;
            if (pdfBlockStream != null)
            {
                CosImage.InternalStream = pdfBlockStream;
            }
            else
            {
                var array = new byte[0x10000];
                CosImage.InternalStream = new PdfBlockStream();
                int count;
                while ((count = stream.Read(array, 0, array.Length)) > 0)
                {
                    CosImage.InternalStream.Write(array, 0, count);
                }
                CosImage.InternalStream.Position = 0;
            }
            CosImage[PdfNames.Filter] = PdfNames.DCTDecode;
            var jpegHelper = new JpegHeaderReader(CosImage.InternalStream);
            
            // Header failures throw JpegDecodeException, so no half-built image is returned.
            if (!jpegHelper.ReadHeader())
            {
                throw new JpegDecodeException("Invalid JPEG image");
            }

            int dmin = 0;
            int dmax = 1;
            // Four-component JPEGs with an Adobe marker get a Decode range of [1 0] per component,
            // which inverts the stored values; otherwise each component maps to [0 1], so three
            // components give [0 1 0 1 0 1].
            if (jpegHelper.HasAdobeMarker)
            {
                if (jpegHelper.ComponentCount == 4)
                {
                    dmin = 1;
                    dmax = 0;
                }
            }
            var pdfCosArray = new PdfCosArray();
            for (int i = 0; i < jpegHelper.ComponentCount; i++)
            {
                pdfCosArray.Add(new PdfCosNumber(dmin));
                pdfCosArray.Add(new PdfCosNumber(dmax));
            }
            CosImage[PdfNames.Decode] = pdfCosArray;
            // Orientation is set before the sizes because LogicalWidth and LogicalHeight depend on
            // it; the size setters throw ArgumentOutOfRangeException if the header reported zero.
            Orientation = (PdfImageOrientation) jpegHelper.Orientation; 
            Width = jpegHelper.Width;
            Height = jpegHelper.Height;
            CosImage[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            // Component counts other than 1, 3 or 4 leave ColorSpace unset, and no /ColorSpace
            // entry is written.
            switch (jpegHelper.ComponentCount)
            {
                case 1:
                    ColorSpace = new PdfGrayColorSpace();
                    break;

                case 3:
                    ColorSpace = new PdfRgbColorSpace();
                    break;

                case 4:
                    ColorSpace = new PdfCmykColorSpace();
                    break;
            }
        }

        ///<summary>
        ///The width of the image.
        ///</summary>
        public override int Width
        {
            get
            {
                return CosImage.GetKeyValueAsInt("/Width", 0);
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }
                CosImage[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        ///<summary>
        ///The height of the image.
        ///</summary>
        public override int Height
        {
            get
            {
                return CosImage.GetKeyValueAsInt("/Height", 0);
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }
                CosImage[PdfNames.Height] = new PdfCosNumber(value);
            }
        }


    }
}
