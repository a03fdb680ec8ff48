/*
 * Represents one row of the work order error list: either a single error, when built from a
 * WorkOrderError, or a group header, when built from a group type and its child rows. Only header
 * rows get a toggle command; toggling flips IsExpanded and publishes a
 * ToggleWorkOrderErrorGroupEvent, passing this item as both arguments.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using static VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{

	public class WorkOrderErrorItemViewModel : BindableObject
    {
		public WorkOrderErrorItemViewModel(WorkOrderError error)
        {
            Error = error;
        }

        public WorkOrderErrorItemViewModel(WorkOrderErrorGroupType groupType, List<WorkOrderErrorItemViewModel> groupChildren)
        {
            GroupType = groupType;
            GroupChildren = groupChildren;
            IsExpanded = true;

            ToggleGroupErrorsCommand = new MvxCommand(ToggleGroupErrors);
        }

        public WorkOrderError Error { get; }
        public List<WorkOrderErrorItemViewModel> GroupChildren { get; set; }
        /// <summary>
        /// GroupChildren is assigned only by the header constructor, so this count is meaningful
        /// only on header rows.
        /// </summary>
        public int GroupCount => GroupChildren.Count;
        public WorkOrderErrorGroupType? GroupType { get; }
        public bool IsExpanded { get; private set; }

        /// <summary>
        /// Header rows have a null Error, so this is false for them and true only for
        /// authentication errors.
        /// </summary>
        public bool ShowFix => Error?.Classification == ErrorClassification.Authentication;

        public IMvxCommand ToggleGroupErrorsCommand { get; }

        void ToggleGroupErrors()
        {
            IsExpanded = !IsExpanded;

            Messenger.Publish(new ToggleWorkOrderErrorGroupEvent(this, this));
        }
	}
}
