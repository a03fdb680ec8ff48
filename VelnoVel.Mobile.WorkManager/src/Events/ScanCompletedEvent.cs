/*
 * Messenger message that reports a finished scan. Its settable args hold the barcode, an optional
 * skip reason id and text, and an optional value for how the barcode was entered.
 */
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public class ScanCompletedEvent : MvxMessage
    {
        public ScanCompletedArgs Args { get; }
        
        public ScanCompletedEvent(object sender, ScanCompletedArgs args) : base(sender)
        {
            Args = args;
        }
    }
    
    public class ScanCompletedArgs
    {
        public string Barcode { get; set; }
        
        public int? SkipReasonId { get; set; }
        
        public string SkipReason { get; set; }
        
        public BarcodeInputMethodType? BarcodeInputMethod { get; set; }
    }
}
