/*
 * Returns the current-user drawable id for the current user and 0, which is not a resource id, for
 * anyone else, so no image is shown.
 */
namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class StaffMemberToImageConverter : StaffMemberToImageConverterBase
    {
        protected override object GetImageForStaffMember(bool isCurrentUser)
        {
            return isCurrentUser ? Resource.Drawable.ic_current_user : 0;
        }
    }
}
