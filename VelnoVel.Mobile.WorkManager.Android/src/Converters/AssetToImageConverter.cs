/*
 * Chooses the enabled assets icon only when the bound value is an Asset whose FetchedOnline is
 * true. A null value, a value of another type, or a flag that is not true all give the disabled
 * icon, so Convert itself never throws.
 */
using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class AssetToImageConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Asset)?.FetchedOnline == true ? Resource.Drawable.ic_assets : Resource.Drawable.ic_assets_disabled;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
