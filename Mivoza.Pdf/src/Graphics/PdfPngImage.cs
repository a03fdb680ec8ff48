using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    ///<summary>
    ///Represents a PNG image.
    ///</summary>
    public class PdfPngImage : PdfImage
    {
        ///<summary>
        ///Creates a new instanceof a PNG image from an existing PNG encoded stream.
        ///</summary>
        ///<param name="stream">The stream containing PNG encoded image data.</param>
        public PdfPngImage(Stream stream)
        {
            LoadImage(stream);
        }

        private void LoadImage(Stream stream)
        {
            var pngReader = new PngReader();
            pngReader.Read(stream);
            CosImage = pngReader.CreateImage();
            string str = Guid.NewGuid().ToString("N").ToUpper();
            colorSpace = PdfColorSpace.CreateFromCosColorSpace(CosImage[PdfNames.ColorSpace]);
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
                CosImage[PdfNames.Width] = new Core.Cos.PdfCosNumber(value);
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
                CosImage[PdfNames.Height] = new Core.Cos.PdfCosNumber(value);
            }
        }
    }
}
