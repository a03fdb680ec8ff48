/*
 * Pass-through binding converter that only changes text flowing back to the source: null or empty
 * strings become null.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.Core.Converters
{
    public class MvxNumericBindingConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast means value must be a string or null; any other type throws
            // InvalidCastException.
            if(string.IsNullOrEmpty((string)value))  //prevent input null as 0
            {
                return null;
            }
            return value;
        }
    }
}
