/*
 * Holds a staff member record as an HTTP entity and turns it into a LookupStaffMember for local
 * use, stamping the caller's user connection id on the result.
 */
using System;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.WorkManager.Models;
using System.Resources;

namespace VelnoVel.Mobile.WorkManager.Commands
{
    public class ServerStaffMember : IHttpEntity
    {
		public String Code { get; set; }
		public String FirstName { get; set; }
		public Int64 Id { get; set;}
		public String LastName { get; set; } 
		public Boolean MyTeam { get; set; }
        public String SectionCode { get; set; }
        public String SectionDescription { get; set; }
        public Int64 SectionId { get; set; }

        /// <summary>
        /// The entity's Id becomes ServerId on the lookup record; the connection id comes from the
        /// argument, and MyTeam, Code and both names copy unchanged.
        /// </summary>
        public LookupStaffMember AsStaffMember(Int32 userConnectionId)
        {
            return new LookupStaffMember()
            {
                UserProfileConnectionId = userConnectionId,
                ServerId = this.Id,
                Code = this.Code,
                FirstName = this.FirstName,
                LastName = this.LastName,
                MyTeam = this.MyTeam,
            };
        }
    }
}
