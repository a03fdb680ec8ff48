/*
 * Shows a boolean binding as the localized Yes or No button text; any value that is not a bool,
 * not only null, gives null.
 */
using MvvmCross.Converters;
using VelnoVel.Mobile.Core.Resources;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class BoolToTextConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A flag reads Yes or No; an unknown (null) flag shows nothing.
            return value is bool flag ? (flag ? CoreResources.ButtonYes : CoreResources.ButtonNo) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text cannot be turned back into a flag, so a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
