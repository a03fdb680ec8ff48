/*
 * Holds one labour entry as an HTTP entity and maps it into a local WorkTaskLabour through
 * AsLabour, stamping the caller's user connection id on the result. The mapping carries the times,
 * staff details, parent and work order links, estimate and version.
 */
using System;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerWorkTaskLabour : IHttpEntity
	{
		public Int64? CompetencyId { get; set;}
		public Int64 CostCentreId { get; set;}
		public Int64 CostElementId { get; set;}
		public Int32 EstimatedDurationInMinutes { get; set;}
		public String ExternalReference { get; set;}
        public Int64 FinancialYearId { get; set; }
        public Int64 FinancialYearPeriodId { get; set; }
        public Int64 GeneralLedgerId { get; set;}
		/// <summary>
		/// Id is nullable and reaches ServerId unchanged, null included, so AsLabour does not
		/// require it, unlike AsWorkOrder, which reads Id.Value.
		/// </summary>
		public Int64? Id { get; set;}
		public Decimal LabourCostInSiteCurrency { get; set;}
		public Decimal LabourCostInStaffCurrency { get; set;}
		public Decimal NormalRateInStaffCurrency { get; set;}
		/// <summary>
		/// The normal and three overtime durations are whole minutes; AsLabour drops the InMinutes
		/// suffix, so NormalTime and Overtime1 to Overtime3 hold the same minute counts, e.g. 90
		/// stays 90.
		/// </summary>
		public Int32 NormalTimeInMinutes { get; set;}
		public String Notes { get; set;}
		public Int32 Overtime1InMinutes { get; set;}
		public Int32 Overtime2InMinutes { get; set;}
		public Int32 Overtime3InMinutes { get; set;}
		public Decimal OvertimeRate1InStaffCurrency { get; set;}
		public Decimal OvertimeRate2InStaffCurrency { get; set;}
		public Decimal OvertimeRate3InStaffCurrency { get; set;}
        /// <summary>
        /// ParentTaskId becomes ParentServerId on the local labour, kept under a Server-prefixed
        /// name in the same way as StaffId and WorkOrderId.
        /// </summary>
        public Int64? ParentTaskId { get; set; }
        public DateTime? PerformedOn { get; set;}
		public Int32 Proficiency { get; set;}
        public Int64? SectionId { get; set; }
		public Int64 SiteCurrencyId { get; set;}
		public Int64? StaffCurrencyId { get; set;}
		public String StaffFirstName { get; set;}
		public Int64? StaffId { get; set;}
		public String StaffLastName { get; set;}
        public Double? StaffToSiteConversionRate { get; set; }
        public Int64? StaffToSiteConversionRateId { get; set; }
        public Int64? TradeId { get; set; }
		public Int32 Version { get; set;}
        public Int64? VirtualTradeId { get; set;}
		public Int64? WorkOrderId { get; set;}

        /// <summary>
        /// Returns a new WorkTaskLabour on each call; StaffId becomes ServerStaffMemberId and
        /// WorkOrderId becomes ServerWorkOrderId, while the staff names, PerformedOn and Version
        /// copy straight across.
        /// </summary>
        public WorkTaskLabour AsLabour(Int32 userConnectionId)
        {
            return new WorkTaskLabour()
            {
                UserProfileConnectionId = userConnectionId,
                EstimatedDurationInMinutes = this.EstimatedDurationInMinutes,
                ServerId = this.Id,
                NormalTime = this.NormalTimeInMinutes,
                Overtime1 = this.Overtime1InMinutes,
                Overtime2 = this.Overtime2InMinutes,
                Overtime3 = this.Overtime3InMinutes,
                PerformedOn = this.PerformedOn,
                ServerStaffMemberId = this.StaffId,
                ParentServerId = this.ParentTaskId,
                StaffMemberFirstName = this.StaffFirstName,
                StaffMemberLastName = this.StaffLastName,
                ServerWorkOrderId = this.WorkOrderId,
                Version = this.Version
            };
        }
    }
}
