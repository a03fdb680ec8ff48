/*
 * A reference record with code and description that also links to a work order status through
 * WorkOrderStatusServerId.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class SystemOptionsApplicableWorkOrderStatus : IReferenceModel
    {
        public int? Id { get; set; }
        public long ServerId { get; set; }
        public int? UserProfileConnectionId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public long WorkOrderStatusServerId { get; set; }
    }
}
