/*
 * Maps an AssetPathPosition value to the drawable id for the left, middle or right filter segment,
 * for one-way MvvmCross bindings. The value is cast on entry, so a bound value of any other type
 * throws. ConvertBack throws NotImplementedException.
 */
using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class AssetPathPositionToImageConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var path = (AssetPathPosition)value;
            if (path == AssetPathPosition.First)
            {
                return Resource.Drawable.ic_filter_left;
            }
            else if (path == AssetPathPosition.Middle)
            {
                return Resource.Drawable.ic_filter_middle;
            }
            else
            {
                // Every value other than First and Middle lands here and gets the right-hand
                // drawable.
                return Resource.Drawable.ic_filter_right;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
