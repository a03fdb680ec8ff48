/*
 * Drives the status controls for a single work order: three buttons and a message that change with
 * the order's MobileStatus. The constructor that takes an IActionLauncher builds five async
 * commands, and each one builds its action context from WorkOrder.Id and SystemOptions only when
 * it runs, so WorkOrder, with an Id, must be set before any command executes. The left, center and
 * right button methods map the current status to a command and run it only when it is non-null and
 * CanExecute allows. UpdateMessage sets Message from GPS capture or status, and DisplayProgress
 * reports whether work is under way.
 */
using System.Drawing;
using System.Windows.Input;
using MvvmCross.Commands;
using Newtonsoft.Json;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class WorkOrderMobileStatusViewModel : MxpViewModel
    {
        private string _message;
        private IMvxAsyncCommand _pauseCommand;
        private IMvxAsyncCommand _resumeCommand;
        private IMvxAsyncCommand _startCommand;
        private Color _statusColor;
        private IMvxAsyncCommand _stopCommand;
        private IMvxAsyncCommand _submitCommand;
        private SystemOptions _systemOptions;
        private WorkOrder _workOrder;

        /// <summary>
        /// Leaves every command null; the button methods then do nothing, because ExecuteCommand
        /// skips null commands.
        /// </summary>
        public WorkOrderMobileStatusViewModel()
        {
        }

        public WorkOrderMobileStatusViewModel(IActionLauncher actionLauncher)
        {
            // The lambdas read WorkOrder and SystemOptions when a command runs, not here, so later
            // changes to either property are picked up; a null WorkOrder or Id throws at that
            // point.
            var launcher = actionLauncher;
            // Start alone gets a StartActionContext; the other four commands use a plain
            // ActionContext.
            StartCommand = new MvxAsyncCommand(() => launcher.StartAsync(new StartActionContext(WorkOrder.Id.Value, SystemOptions)));
            ResumeCommand = new MvxAsyncCommand(() => launcher.ResumeAsync(new ActionContext(WorkOrder.Id.Value, SystemOptions)));
            StopCommand = new MvxAsyncCommand(() => launcher.StopAsync(new ActionContext(WorkOrder.Id.Value, SystemOptions)));
            SubmitCommand = new MvxAsyncCommand(() => launcher.SubmitAsync(new ActionContext(WorkOrder.Id.Value, SystemOptions)));
            PauseCommand = new MvxAsyncCommand(() => launcher.PauseAsync(new ActionContext(WorkOrder.Id.Value, SystemOptions)));
        }

        /// <summary>
        /// True only for Started or Paused; false when there is no WorkOrder or status.
        /// </summary>
        public bool DisplayProgress
        {
            get 
            {
                var isStarted = Status.HasValue && Status.Value == MobileStatus.Started;
                var isPaused = Status.HasValue && Status.Value == MobileStatus.Paused;
                return isStarted || isPaused;
            }
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public IMvxAsyncCommand PauseCommand
        {
            get => _pauseCommand;
            set => SetProperty(ref _pauseCommand, value);
        }

        public IMvxAsyncCommand ResumeCommand
        {
            get => _resumeCommand;
            set => SetProperty(ref _resumeCommand, value);
        }

        public IMvxAsyncCommand StartCommand
        {
            get => _startCommand;
            set => SetProperty(ref _startCommand, value);
        }

        public Color StatusColor
        {
            get => _statusColor;
            set => SetProperty(ref _statusColor, value);
        }

        public IMvxAsyncCommand StopCommand
        {
            get => _stopCommand;
            set => SetProperty(ref _stopCommand, value);
        }

        public IMvxAsyncCommand SubmitCommand
        {
            get => _submitCommand;
            set => SetProperty(ref _submitCommand, value);
        }

        public SystemOptions SystemOptions
        {
            get => _systemOptions;
            set => SetProperty(ref _systemOptions, value);
        }

        public WorkOrder WorkOrder
        {
            get => _workOrder;
            set => SetProperty(ref _workOrder, value);
        }

        /// <summary>
        /// Null when WorkOrder is null, which makes every button method a no-op and makes
        /// UpdateMessage clear Message.
        /// </summary>
        private MobileStatus? Status => WorkOrder?.MobileStatus;

        /// <summary>
        /// Only NotStarted (start) and AwaitingCompletion (submit) act here; Started, Paused and
        /// Completed leave the center button with no action.
        /// </summary>
        public void ExecuteCenterButtonCommand()
        {
            var status = Status;
            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case MobileStatus.NotStarted:
                        ExecuteCommand(StartCommand);
                        break;
                    case MobileStatus.AwaitingCompletion:
                        ExecuteCommand(SubmitCommand);
                        break;
                }
            }
        }

        /// <summary>
        /// Toggles the work: Started pauses and Paused resumes; NotStarted and AwaitingCompletion
        /// behave as on the other buttons.
        /// </summary>
        public void ExecuteLeftButtonCommand()
        {
            var status = Status;
            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case MobileStatus.NotStarted:
                        ExecuteCommand(StartCommand);
                        break;
                    case MobileStatus.Started:
                        ExecuteCommand(PauseCommand);
                        break;
                    case MobileStatus.Paused:
                        ExecuteCommand(ResumeCommand);
                        break;
                    case MobileStatus.AwaitingCompletion:
                        ExecuteCommand(SubmitCommand);
                        break;
                }
            }
        }

        /// <summary>
        /// Both Started and Paused map to Stop, so work can be stopped without resuming it first.
        /// </summary>
        public void ExecuteRightButtonCommand()
        {
            var status = Status;
            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case MobileStatus.NotStarted:
                        ExecuteCommand(StartCommand);
                        break;
                    case MobileStatus.Started:
                    case MobileStatus.Paused:
                        ExecuteCommand(StopCommand);
                        break;
                    case MobileStatus.AwaitingCompletion:
                        ExecuteCommand(SubmitCommand);
                        break;
                }
            }
        }

        /// <summary>
        /// GPS capture takes precedence over any status. Started and Completed differ: Started
        /// falls to the default and clears Message, while Completed shows the complete label.
        /// </summary>
        public void UpdateMessage(bool capturingGps)
        {
            if (capturingGps)
            {
                Message = Core.Resources.CoreResources.ProgressLocatingPosition;
            }
            else
            {
                var status = Status;
                if (status.HasValue)
                {
                    switch (status.Value)
                    {
                        case MobileStatus.NotStarted:
                            Message = AppResources.MobileStatusActionNotStarted;
                            break;
                        case MobileStatus.Paused:
                            Message = AppResources.MobileStatusActionPaused;
                            break;
                        case MobileStatus.AwaitingCompletion:
                            // The sign-off text appears only when SignOff is Yes; a null
                            // SystemOptions gives the submit text.
                            Message = SystemOptions?.SignOff == SignOff.Yes ? AppResources.MobileStatusActionSignOff : AppResources.MobileStatusActionSubmit;
                            break;
                        case MobileStatus.Completed:
                            Message = AppResources.LabelIsComplete;
                            break;
                        default:
                            Message = null;
                            break;
                    }
                }
                else
                {
                    Message = null;
                }
            }
        }

        /// <summary>
        /// CanExecute(null) is checked first so that any condition the command carries is
        /// respected.
        /// </summary>
        private void ExecuteCommand(ICommand command)
        {
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
