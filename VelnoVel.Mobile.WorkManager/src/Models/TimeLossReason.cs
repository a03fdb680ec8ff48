/*
 * A plain reference record for a time loss reason: code, description, local and server ids, and a
 * user profile connection id.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class TimeLossReason : IReferenceModel
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public int? Id { get; set; }
        public long ServerId { get; set; }
        public int? UserProfileConnectionId { get; set; }
    }
}
