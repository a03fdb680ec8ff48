/*
 * Signature settings: which form field receives the signature, and the PNG or JPEG image to place
 * there. Because the constructor is private, instances come only from JpegSignature and
 * PngSignature, and each fixes the image type to match the factory that was called.
 */
using System.IO;
using VelnoVel.Core;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public enum PdfImageType
    {
        Png,
        Jpg
    }

    public class PdfSignatureOptions
    {
        /// <summary>
        /// Both checks run before any property is set; the field name must be non-empty and the
        /// stream non-null.
        /// </summary>
        private PdfSignatureOptions(string formFieldName, Stream imageStream, PdfImageType imageType)
        {

            Check.ArgumentNotNullOrEmptyString(formFieldName, nameof(formFieldName));
            Check.ArgumentNotNull(imageStream, nameof(imageStream));

            FormFieldName = formFieldName;
            ImageStream = imageStream;
            ImageType = imageType;
        }


        public string FormFieldName { get; private set; }
        public PdfImageType ImageType { get; private set; }
        public Stream ImageStream { get; private set; }

        public static PdfSignatureOptions JpegSignature(string formFieldName, Stream imageStream)
        {
            return new PdfSignatureOptions(formFieldName, imageStream, PdfImageType.Jpg);
        }

        public static PdfSignatureOptions PngSignature(string formFieldName, Stream imageStream)
        {
            return new PdfSignatureOptions(formFieldName, imageStream, PdfImageType.Png);
        }
    }
}
