/*
 * Holds the sign-off and work order behaviour settings, which start at local defaults and are
 * overwritten from the server copy by Apply. The sign-off validator reads
 * WorkSignOffSignatureOption from an instance placed in its validation context.
 */
using System;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Commands;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class SystemOptions
    {
        public SystemOptions()
        {
            // These defaults hold until Apply runs: sign-off Yes, and ArtisanAndClient, under
            // which the validator requires both signatures and both names.
            SignOff = SignOff.Yes;
            WorkSignOffSignatureOption = WorkSignOffSignatureOption.ArtisanAndClient;
        }

        public bool? AllowNoLabourFeedbackOnClosedWorkOrders { get; set; }
        public bool? AutomaticallyCreateLabourFromStartPauseStop { get; set; }
        public bool? CheckStatusChangeWhenComplete { get; set; }
        public long? Id { get; set; }
        public SignOff SignOff { get; set; }
        public int? SignOffActionWorkOrderStatusBaseStatus { get; set; }
        public int? SubmitActionWorkOrderStatusBaseStatus { get; set; }
        public bool? UseMaterialManager { get; set; }
        public bool? UseRequisitions { get; set; }
        public bool? WorkTaskScanToStart { get; set; }
        public WorkSignOffSignatureOption WorkSignOffSignatureOption { get; set; }
        public bool? WorkOrderAssignStaffMember { get; set; }
        public bool? DelayedSignOffAndPdfFilling { get; set; }

        /// <summary>
        /// Copies every setting except Id, and the nullable flags are assigned straight from the
        /// server copy with no merging. WorkSignOffSignatureOption falls back to ArtisanAndClient,
        /// the constructor default, when the server value is null. SignOffOption has no such
        /// fallback and is always parsed by entity value with ordinal, case-sensitive comparison.
        /// </summary>
        public void Apply(ServerSystemOptions serverSystemOptions)
        {
            SignOff = (SignOff)EnumExtensions.ToEnumFromEntityValue(serverSystemOptions.SignOffOption, typeof(SignOff), StringComparison.Ordinal);
            UseMaterialManager = serverSystemOptions.UseMaterialManager;
            UseRequisitions = serverSystemOptions.UseRequisitions;
            CheckStatusChangeWhenComplete = serverSystemOptions.CheckStatusChangeWhenComplete;
            AllowNoLabourFeedbackOnClosedWorkOrders = serverSystemOptions.AllowNoLabourFeedbackOnClosedWorkOrders;
            SubmitActionWorkOrderStatusBaseStatus = serverSystemOptions.SubmitActionWorkOrderStatusBaseStatus;
            SignOffActionWorkOrderStatusBaseStatus = serverSystemOptions.SignOffActionWorkOrderStatusBaseStatus;
            AutomaticallyCreateLabourFromStartPauseStop = serverSystemOptions.AutomaticallyCreateLabourFromStartPauseStop;
            WorkTaskScanToStart = serverSystemOptions.WorkTaskScanToStart;
            WorkOrderAssignStaffMember = serverSystemOptions.WorkOrderAssignStaffMember;
            DelayedSignOffAndPdfFilling = serverSystemOptions.DelayedSignOffAndPdfFilling;
            WorkSignOffSignatureOption = serverSystemOptions.WorkSignOffSignatureOption == null ? WorkSignOffSignatureOption.ArtisanAndClient : (WorkSignOffSignatureOption)EnumExtensions.ToEnumFromEntityValue(serverSystemOptions.WorkSignOffSignatureOption, typeof(WorkSignOffSignatureOption), StringComparison.Ordinal);
        }
    }
}
