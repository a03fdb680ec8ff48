/*
 * Carries the fields for creating a work order: the asset, an optional work type and staff member,
 * and the list of attached files.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class InsertWorkOrderDto
    {
        public long AssetId { get; set; }

        public string Code { get; set; }

        public List<FileDto> Files { get; set; }

        public bool IsMine { get; set; }

        public long? TypeOfWorkId { get; set; }

        public string WorkRequired { get; set; }

        public long? StaffId { get; set; }
    }
}
