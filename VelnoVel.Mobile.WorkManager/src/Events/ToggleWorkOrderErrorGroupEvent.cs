/*
 * Messenger message that carries the work order error item view model whose error group is being
 * toggled.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class ToggleWorkOrderErrorGroupEvent : MvxMessage
    {
        public WorkOrderErrorItemViewModel Args { get; }
        
        public ToggleWorkOrderErrorGroupEvent(object sender, WorkOrderErrorItemViewModel args) : base(sender)
        {
            Args = args;
        }
    }
}
