/*
 * Plain reference model for a root cause, not Entity-based, which AsRootCause fills from a work
 * order's root cause fields.
 */
using VelnoVel.Mobile.Core.Models;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public class RootCause : IReferenceModel
	{
		public string Code { get; set; }

		public string Description { get; set; }

		public int? Id { get; set; }

		public long ServerId { get; set; }

		public int? UserProfileConnectionId { get; set; }
	}
}
