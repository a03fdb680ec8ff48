using System;
using System.Globalization;
using MvvmCross.Converters;

namespace VelnoVel.Mobile.Core.Converters
{
    /// <summary>
    /// Shows a stored (UTC) date and time as the device's local time, and converts back. Values that are not a
    /// DateTime, null among them, pass through unchanged; a value of unspecified kind is taken as UTC.
    /// </summary>
    public class MobileTimeConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                return dateTime.Kind == DateTimeKind.Local ? dateTime : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                return dateTime.Kind == DateTimeKind.Utc ? dateTime : DateTime.SpecifyKind(dateTime, DateTimeKind.Local).ToUniversalTime();
            }
            return value;
        }
    }
}
