using MvvmCross.Converters;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    /// <summary>
    /// Converts a staff member to the platform's image, marking the staff member of the active connection; throws if
    /// value is not a LookupStaffMember.
    /// </summary>
    public abstract class StaffMemberToImageConverterBase : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var userProfile = VelnoVel.Mobile.Core.Mxp.App.State().ActiveUserProfileConnection;
            var staffMember = (LookupStaffMember)value;

            return GetImageForStaffMember(staffMember.ServerId == userProfile.StaffMemberId);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected abstract object GetImageForStaffMember(bool isCurrentUser);
    }
}
