/*
 * Picks the icon for a work task labour row. It shows the error icon when the labour has errors.
 * Otherwise it shows the current-user icon when the labour's server staff member id equals the
 * active profile's StaffMemberId. In all other cases it returns 0, which is no image.
 */
using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class TaskLabourToImageConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The active profile is read from app state on every conversion, not cached.
            var userProfile = VelnoVel.Mobile.Core.Mxp.App.State().ActiveUserProfileConnection;
            var labour = (WorkTaskLabourItemViewModel)value;
            var imageResId = 0;

            // Errors take precedence, so a labour row with ErrorCount 2 that belongs to the
            // current user still shows the error icon.
            if (labour.WorkTaskLabour.ErrorCount > 0)
            {
                imageResId = Resource.Drawable.ic_error;
            }
            else if (labour.WorkTaskLabour.ServerStaffMemberId == userProfile.StaffMemberId)
            {
                imageResId = Resource.Drawable.ic_current_user;
            }

            return imageResId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
