/*
 * Extends ActionContext with settable fields for a scan skip reason (text and optional id) and an
 * optional barcode input method; none are checked here.
 */
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager
{
    public class StartActionContext : ActionContext
    {
        public StartActionContext(int workOrderId, SystemOptions systemOptions)
            : base(workOrderId, systemOptions)
        { }

        public string ScanSkipReason
        {
            get;
            set;
        }
        /// <summary>
        /// Null until assigned; nothing here keeps it consistent with ScanSkipReason.
        /// </summary>
        public int? ScanSkipReasonId
        {
            get;
            set;
        }

        public BarcodeInputMethodType? BarcodeInputMethod
        {
            get;
            set;
        }
    }
}
