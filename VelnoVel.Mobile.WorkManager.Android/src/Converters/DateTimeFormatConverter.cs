using MvvmCross.Converters;
using VelnoVel.Mobile.Core.Converters;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class DateTimeFormatConverter : IMvxValueConverter
    {
        private readonly MobileTimeConverter _mobileTimeConverter = new MobileTimeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A stored date is shown in mobile time, in the format given as parameter or else the
            // culture's short date and time. No date shows nothing.
            return _mobileTimeConverter.Convert(value, targetType, null, culture) is DateTime dateTime
                ? dateTime.ToString(parameter as string ?? "g", culture)
                : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
