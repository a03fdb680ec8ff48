/*
 * Matches a file extension against the FileTypeImage member names and passes the match to the
 * platform subclass's GetDocumentImage. A new extension is recognised once it is added as an enum
 * member.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    /// <summary>
    /// Converts a file extension (".pdf" or "pdf", any case) to the platform's image for that file type.
    /// </summary>
    public abstract class FileTypeToImageConverterBase : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var extension = (value as string)?.TrimStart('.');
            // For example, "..JPG" trims to "JPG" and matches Jpg. A null or non-string value, or
            // "tar.gz", matches nothing and falls back to NotFound.
            var imageType = Enum.GetValues(typeof(FileTypeImage)).Cast<FileTypeImage>()
                .Where(x => x != FileTypeImage.NotFound)
                .FirstOrDefault(x => string.Equals(x.ToString(), extension, StringComparison.OrdinalIgnoreCase), FileTypeImage.NotFound);

            return GetDocumentImage(imageType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected abstract object GetDocumentImage(FileTypeImage imageType);
    }
}
