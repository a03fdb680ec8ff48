#region Using Directives

using VelnoVel.Core.Net.Http.Formatting;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth.Models
{
	/// <summary>
	/// Who a token belongs to: the user's key, staff member and default type of work.
	/// </summary>
	public class SyneDexIdentity : IHttpEntity
	{
		public string IdentityKey { get; set; }

		public long? StaffMemberId { get; set; }

		public string StaffMemberCode { get; set; }

		public string StaffMemberDescription { get; set; }

		public long? WorkOrderTypeOfWorkId { get; set; }

		public string WorkOrderTypeOfWorkCode { get; set; }

		public string WorkOrderTypeOfWorkDescription { get; set; }
	}
}
