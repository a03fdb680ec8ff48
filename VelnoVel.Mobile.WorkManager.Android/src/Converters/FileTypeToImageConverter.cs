/*
 * Implements the drawable lookup hook of FileTypeToImageConverterBase, mapping each FileTypeImage
 * value to an Android drawable resource id.
 */
using MvvmCross.Converters;
using System;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class FileTypeToImageConverter : FileTypeToImageConverterBase
    {
        protected override object GetDocumentImage(FileTypeImage imageType)
        {
            switch (imageType)
            {
                case FileTypeImage.Pdf:
                    return Resource.Drawable.ic_pdf;
                case FileTypeImage.Text:
                    return Resource.Drawable.ic_text_document;
                case FileTypeImage.Txt:
                    return Resource.Drawable.ic_txt;
                // Jpe gets the generic picture icon, while Jpeg and Jpg each have their own
                // drawable.
                case FileTypeImage.Jpe:
                    return Resource.Drawable.ic_pic;
                case FileTypeImage.Jpeg:
                    return Resource.Drawable.ic_jpeg;
                case FileTypeImage.Jpg:
                    return Resource.Drawable.ic_jpg;
                case FileTypeImage.Png:
                    return Resource.Drawable.ic_png;
                case FileTypeImage.Gif:
                    return Resource.Drawable.ic_gif; 
                case FileTypeImage.Zip:
                    return Resource.Drawable.ic_zip;
                case FileTypeImage.Doc:
                    return Resource.Drawable.ic_doc;
                case FileTypeImage.Docx:
                    return Resource.Drawable.ic_docx;
                // NotFound is an explicit case with its own icon, so it never reaches the default
                // branch.
                case FileTypeImage.NotFound:
                    return Resource.Drawable.ic_not_found;
                default:
                    // Any FileTypeImage value without a case above throws. A new enum member
                    // therefore needs its own case and drawable here.
                    throw new ArgumentOutOfRangeException(nameof(imageType), imageType, null);
            }
        }
    }
}
