/*
 * Binding converter that turns a WorkTask into a label suffix for its monitoring point code: a
 * leading space, then the code formatted with LabelCodeSuffix. A value whose type is not exactly
 * WorkTask, including a subclass, converts to null, as does a task with an empty code. Converting
 * back throws.
 */
using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class WorkTaskToMonitoringPointLabelConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) || (value.GetType() != typeof(WorkTask)))
            {
                return null;
            }

            WorkTask source = (WorkTask)value;

            if (string.IsNullOrEmpty(source.TaskMonitoringPointCode))
            {
                return null;
            }

            return " " + string.Format(AppResources.LabelCodeSuffix, source.TaskMonitoringPointCode);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
