/*
 * Represents one row in a repair type lookup list: either a repair type entry or a group heading.
 * Each constructor rejects a null argument and passes its own template key to the base, so the
 * list can choose the right row layout. Only one of RepairType and GroupTitle is set at
 * construction.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using VelnoVel.Core;
    using VelnoVel.Mobile.WorkManager.Lookups;
    using VelnoVel.Mobile.WorkManager.Models;

    public class RepairTypeItemViewModel : ListLookupItemViewModel
    {
        private LookupRepairType _repairType;
        private string _groupTitle;

        public RepairTypeItemViewModel(LookupRepairType repairType) : base(
            ListLookupItemTemplateKey.RepairType)
        {
            Check.ArgumentNotNull(repairType, nameof(repairType));

            RepairType = repairType;
        }

        public RepairTypeItemViewModel(string groupTitle) : base(ListLookupItemTemplateKey.RepairTypeGroup)
        {
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));

            GroupTitle = groupTitle;
        }

        public LookupRepairType RepairType
        {
            get { return _repairType; }
            set { SetProperty(ref _repairType, value); }
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { SetProperty(ref _groupTitle, value); }
        }
    }
}
