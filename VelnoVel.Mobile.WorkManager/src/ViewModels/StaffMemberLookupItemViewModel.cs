/*
 * Holds one row of the staff member lookup list, which is either a staff member or a group
 * heading. The constructor used picks the template key the list shows the row with.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Core;
    using VelnoVel.Core;
    using Lookups;
    using Models;

    public class StaffMemberLookupItemViewModel : ListLookupItemViewModel
    {
        #region Fields

        private string _groupTitle;
        private LookupStaffMember _lookupStaffMember;

        #endregion

        #region  Constructors

       public  StaffMemberLookupItemViewModel(LookupStaffMember lookupStaffMember) 
            : base(ListLookupItemTemplateKey.StaffMember)
        {
            Check.ArgumentNotNull(lookupStaffMember, nameof(lookupStaffMember));

            LookupStaffMember = lookupStaffMember;
        }

        /// <summary>
        /// A heading row sets only GroupTitle and leaves LookupStaffMember null; an item row does
        /// the reverse, so the template key tells the two apart.
        /// </summary>
        public StaffMemberLookupItemViewModel(string groupTitle) 
            : base(ListLookupItemTemplateKey.StaffMemberGroup)
        {
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));

            GroupTitle = groupTitle;
        }

        #endregion

        #region Properties

        public string GroupTitle
        {
            get { return _groupTitle; }
            // Both setters raise change notifications, so a bound row updates if either value is
            // replaced later.
            set { SetProperty(ref _groupTitle, value); }
        }

        public LookupStaffMember LookupStaffMember
        {
            get { return _lookupStaffMember; }
            set { SetProperty(ref _lookupStaffMember, value); }
        }

        #endregion
    }
}
