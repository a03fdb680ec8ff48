/*
 * A reference model for a staff member that is refreshed from a LookupStaffMember.
 */
using VelnoVel.Core;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class StaffMember : IReferenceModel
    {
        public string Code { get; set; }
        /// <summary>
        /// Ignore keeps Description out of the SQLite table, so it is not restored when the record
        /// is loaded.
        /// </summary>
        [Ignore]
        public string Description { get; set; }
        public int? Id { get; set; }
        public long ServerId { get; set; }
        public int? UserProfileConnectionId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Copies only the code and names, so Id, ServerId, UserProfileConnectionId and Description
        /// keep their local values. A null record throws.
        /// </summary>
        public void MergeFromLookup(LookupStaffMember lookupRecord)
        {
            Code = lookupRecord.Code;
            FirstName = lookupRecord.FirstName;
            LastName = lookupRecord.LastName;
        }
    }
}
