/*
 * Specialises the generic list lookup for staff member rows and context, handing the staff member
 * lookup handler to the base.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Lookups;

    public class StaffMemberLookupViewModel : ListLookupViewModel<StaffMemberLookupItemViewModel, StaffMemberLookupContext>
    {
        #region  Constructors

        public StaffMemberLookupViewModel(IStaffMemberListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }

        #endregion
    }
}
