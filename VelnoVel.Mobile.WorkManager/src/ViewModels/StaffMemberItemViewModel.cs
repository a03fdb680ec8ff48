/*
 * Wraps one lookup staff member as a selectable, bindable item whose Id is the member's server id.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Core;
    using VelnoVel.Core;
    using Core.Models;
    using Core.ViewModels;
    using Models;

    public class StaffMemberItemViewModel : BindableObject, ISelectable
    {
        #region Fields

        private LookupStaffMember _staffMember;

        #endregion

        #region Constructors

        public StaffMemberItemViewModel(LookupStaffMember staffMember)
        {
            // A null staff member is rejected up front, since Id reads through it.
            Check.ArgumentNotNull(staffMember);

            StaffMember = staffMember;
            IsGroupItem = false;
        }

        #endregion

        #region Properties

        public long Id => StaffMember.ServerId;

        /// <summary>
        /// IsSelected and IsGroupItem are plain auto-properties, so changing them raises no
        /// property-changed notification; only StaffMember does.
        /// </summary>
        public bool IsSelected { get; set; }

        public bool IsGroupItem { get; set; }

        public LookupStaffMember StaffMember
        {
            get { return _staffMember; }
            set { SetProperty(ref _staffMember, value); }
        }

        #endregion
    }
}
