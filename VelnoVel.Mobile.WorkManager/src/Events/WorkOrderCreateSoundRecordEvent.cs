/*
 * Messenger message that carries the TemporaryFileInfo of a sound recording for a work order. The
 * args set it in the constructor and allow only private changes after that.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class WorkOrderCreateSoundRecordEvent : MvxMessage
    {
        public WorkOrderCreateSoundRecordEvent(object sender, WorkOrderCreateSoundRecordEventArgs args) : base(sender)
        {
            Args = args;
        }

        public WorkOrderCreateSoundRecordEventArgs Args { get; }
    }
    
    public class WorkOrderCreateSoundRecordEventArgs
    {
        public WorkOrderCreateSoundRecordEventArgs(TemporaryFileInfo temporaryFileInfo)
        {
            TemporaryFileInfo = temporaryFileInfo;
        }
        
        public TemporaryFileInfo TemporaryFileInfo { get; private set; }
    }
}
