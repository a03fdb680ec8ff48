using System;
using System.Globalization;
using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    /// <summary>
    /// Shows a placeholder for a missing text, so an empty field reads "Not defined" rather than
    /// staying blank.
    /// </summary>
    public class EmptyStringNotDefinedConverter : IMvxValueConverter
    {
        public static string NotDefined => AppResources.LabelNotDefined;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            return string.IsNullOrEmpty(text) ? NotDefined : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return text == NotDefined ? null : text;
        }
    }
}
