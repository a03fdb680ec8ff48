/*
 * Holds system option values as an HTTP entity and converts them into a SystemOptions model; every
 * property is nullable, so an absent value stays distinguishable from false or zero.
 */
using System;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;
using System.Resources;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerSystemOptions : IHttpEntity
    {
        public Boolean? AllowNoLabourFeedbackOnClosedWorkOrders {get;set;}
        public Boolean? AutomaticallyCreateLabourFromStartPauseStop { get; set; }
        public Boolean? CheckStatusChangeWhenComplete { get; set; }
        public Int64? Id { get; set; }
        public Int32? SignOffActionWorkOrderStatusBaseStatus { get; set; }
        public String SignOffOption { get; set; }
        public Int32? SubmitActionWorkOrderStatusBaseStatus { get; set; }
        public Boolean? UseMaterialManager { get; set; }
        public Boolean? UseRequisitions { get; set; }
        public Boolean? WorkTaskScanToStart { get; set; }
        public Int32? WorkSignOffSignatureOption { get; set; }
        public Boolean? WorkOrderAssignStaffMember { get; set; }
        public Boolean? DelayedSignOffAndPdfFilling { get; set; }

        /// <summary>
        /// Creates a fresh SystemOptions and hands this whole object to its Apply method, so how
        /// each value, null included, is written into the result is decided by Apply, not here.
        /// </summary>
        public SystemOptions AsSystemOptions()
        {
            var result = new SystemOptions();
            result.Apply(this);
            return result;
        }
    }
}
