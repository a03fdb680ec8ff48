/*
 * Item view model for the root cause lookup list; each item is either a selectable root cause or a
 * group header. The constructor used decides which: each sets its own template key and fills only
 * its own property, leaving the other null. Both constructors reject a null argument.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class RootCauseItemViewModel : ListLookupItemViewModel
    {
        private string _groupTitle;
        private LookupRootCause _rootCause;

        public RootCauseItemViewModel(LookupRootCause rootCause)
            : base(ListLookupItemTemplateKey.RootCause)
        {
            Check.ArgumentNotNull(rootCause, nameof(rootCause));

            RootCause = rootCause;
        }

        public RootCauseItemViewModel(string groupTitle)
            : base(ListLookupItemTemplateKey.RootCauseGroup)
        {
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));

            GroupTitle = groupTitle;
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { SetProperty(ref _groupTitle, value); }
        }

        public LookupRootCause RootCause
        {
            get { return _rootCause; }
            set { SetProperty(ref _rootCause, value); }
        }
    }
}
