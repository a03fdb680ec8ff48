/*
 * Each row passes its base class the template key that matches the constructor used: Failure for a
 * failure, FailureGroup for a title. Its two properties raise change notification through
 * SetProperty.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using VelnoVel.Core;
    using VelnoVel.Mobile.WorkManager.Lookups;
    using VelnoVel.Mobile.WorkManager.Models;

    /// <summary>
    /// One row in the failure picker: either a selectable failure or a group header, picked by which
    /// constructor is used.
    /// </summary>
    public class FailureItemViewModel : ListLookupItemViewModel
    {
        private LookupFailure _failure;
        private string _groupTitle;

        public FailureItemViewModel(LookupFailure failure) : base(ListLookupItemTemplateKey.Failure)
        {
            // Only the constructor runs this check. The public setters below accept any value,
            // null included.
            Check.ArgumentNotNull(failure, nameof(failure));

            Failure = failure;
        }

        public FailureItemViewModel(string groupTitle) : base(ListLookupItemTemplateKey.FailureGroup)
        {
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));

            GroupTitle = groupTitle;
        }

        public LookupFailure Failure
        {
            get { return _failure; }
            set { SetProperty(ref _failure, value); }
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { SetProperty(ref _groupTitle, value); }
        }
    }
}
