/*
 * Plain reference model for a repair type with auto-properties and no Entity base, built from work
 * order fields by AsRepairType.
 */
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class RepairType : IReferenceModel
	{
		public string Code { get; set; }

		public string Description { get; set; }

		public int? Id { get; set; }

		public long ServerId { get; set; }

		public int? UserProfileConnectionId { get; set; }
	}
}
