/*
 * Wraps one work order as a selectable list item, exposing its id, a heading, a selection flag and
 * a command that opens the work order's error screen; it starts unselected.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkOrderItemViewModel : BindableObject, ISelectable
    {
        private bool _isSelected;

        private IMxpLanguageBinder _resourceBinder;

        private IMvxCommand _showErrorsCommand;

        public WorkOrderItemViewModel(WorkOrder workOrder)
        {
            WorkOrder = workOrder;
            IsSelected = false;
            ShowErrorsCommand = new MvxCommand(ShowErrors);
        }

        /// <summary>
        /// Requires the work order to have an Id.
        /// </summary>
        public long Id => WorkOrder.Id.Value;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public IMvxCommand ShowErrorsCommand
        {
            get => _showErrorsCommand;
            set => SetProperty(ref _showErrorsCommand, value);
        }

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public IMxpLanguageBinder TextSource => _resourceBinder ?? (_resourceBinder = new MxpLanguageBinder());

        public WorkOrder WorkOrder { get; set; }

        /// <summary>
        /// Resolved from the container on each access rather than stored.
        /// </summary>
        protected INotificationService NotificationService => IoC.Resolve<INotificationService>();

        public string Heading
        {
            get
            {
                // A work order without a ServerId gets the new-work-order heading; otherwise the
                // site description is shown, even when it is empty.
                if (WorkOrder.ServerId == null)
                {
                    return AppResources.NewWorkOrder;
                }

                return WorkOrder.SiteDescription;
            }
        }

        private void ShowErrors()
        {
            var navigationService = Mxp.App.NavigationService();
            navigationService.ShowWorkOrderErrors(this.WorkOrder);
        }
    }
}
