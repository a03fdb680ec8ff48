using Android.Views;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class AssetLookupResultToVisibilityConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The row is shown only for the lookup result named by the parameter, so rows bound with
            // different parameters never show together.
            return value?.ToString() == parameter as string ? ViewStates.Visible : ViewStates.Gone;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
