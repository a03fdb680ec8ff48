/*
 * Represents one row of a time-loss-reason lookup list, either a selectable reason or a group
 * header. The constructor used picks the template key passed to the base class, so a reason row
 * starts with GroupTitle null and a header row starts with TimeLossReason null.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class TimeLossReasonItemViewModel :
        ListLookupItemViewModel
    {
        #region Fields ********************************************************

        string _groupTitle;
        LookupTimeLossReason _timeLossReason;

        #endregion

        #region Constructors **************************************************

        public TimeLossReasonItemViewModel(
            LookupTimeLossReason timeLossReason)
            : base(ListLookupItemTemplateKey.TimeLossReason)
        {
            // The base constructor has already run with the reason template key, so a null reason
            // is rejected only after the row kind is fixed.
            Check.ArgumentNotNull(timeLossReason, nameof(timeLossReason));
            TimeLossReason = timeLossReason;
        }

        public TimeLossReasonItemViewModel(
            string groupTitle)
            : base(ListLookupItemTemplateKey.TimeLossReasonGroup)
        {
            // Header rows need a non-null title; an empty string passes this check.
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));
            GroupTitle = groupTitle;
        }

        #endregion

        #region Properties ****************************************************

        public string GroupTitle
        {
            get => _groupTitle;
            set => SetProperty(ref _groupTitle, value);
        }

        public LookupTimeLossReason TimeLossReason
        {
            get => _timeLossReason;
            set => SetProperty(ref _timeLossReason, value);
        }

        #endregion
    }
}
