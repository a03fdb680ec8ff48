using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    /// <summary>
    /// Converts a work order to the platform's icon for its errors and mobile status; throws if value is not a WorkOrder.
    /// </summary>
    public abstract class MobileStatusToIconConverterBase : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var workOrder = (WorkOrder)value;

            return GetMobileStatusIcon(workOrder.ErrorCount, workOrder.MobileStatus);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected abstract object GetMobileStatusIcon(int errorCount, MobileStatus status);
    }
}
