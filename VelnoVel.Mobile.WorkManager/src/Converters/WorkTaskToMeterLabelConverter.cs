/*
 * Binding converter that turns a WorkTask into a label suffix for its meter code: a leading space,
 * then the code formatted with LabelCodeSuffix. A value that is not exactly a WorkTask, including
 * a subclass, converts to null, as does a task with no meter code. Converting back is unsupported.
 */
using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class WorkTaskToMeterLabelConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) || (value.GetType() != typeof(WorkTask)))
            {
                return null;
            }

            WorkTask source = (WorkTask)value;

            if (string.IsNullOrEmpty(source.TaskMeterCode))
            {
                return null;
            }

            return " " + string.Format(AppResources.LabelCodeSuffix, source.TaskMeterCode);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
