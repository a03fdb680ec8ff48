/*
 * Turns a show-errors flag into the error or valid drawable id. Any value that is not a boolean,
 * including null, counts as false and shows the valid icon. ConvertBack returns null.
 */
using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class ErrorBarIconsConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var showErrors = (value as bool?) ?? false;
            return showErrors ? Resource.Drawable.ic_error : Resource.Drawable.ic_valid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
