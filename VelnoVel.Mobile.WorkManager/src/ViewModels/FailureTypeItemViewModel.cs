namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using VelnoVel.Core;
    using VelnoVel.Mobile.WorkManager.Lookups;
    using VelnoVel.Mobile.WorkManager.Models;

    /// <summary>
    /// One row in the failure type picker: either a selectable failure type or a group header,
    /// picked by which constructor is used.
    /// </summary>
    public class FailureTypeItemViewModel : ListLookupItemViewModel
    {
        private LookupFailureType _failureType;
        private string _groupTitle;

        public FailureTypeItemViewModel(LookupFailureType failureType) : base(ListLookupItemTemplateKey.FailureType)
        {
            Check.ArgumentNotNull(failureType, nameof(failureType));

            FailureType = failureType;
        }

        public FailureTypeItemViewModel(string groupTitle) : base(ListLookupItemTemplateKey.FailureTypeGroup)
        {
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));

            GroupTitle = groupTitle;
        }

        public LookupFailureType FailureType
        {
            get { return _failureType; }
            set { SetProperty(ref _failureType, value); }
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { SetProperty(ref _groupTitle, value); }
        }
    }
}
