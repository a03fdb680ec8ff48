using MvvmCross.Converters;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    /// <summary>
    /// Converts an expanded flag to the platform's expand or collapse image; anything but true counts as collapsed.
    /// </summary>
    public abstract class IsExpandedImageConverterBase<T> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetExpandedImage(value is bool isExpanded && isExpanded);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected abstract T GetExpandedImage(bool isExpanded);
    }
}
