/*
 * Returns the new work order id and a list of documents, each pairing a server id with a temporary
 * file name.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Dto
{
    public class InsertWorkOrderResponseDto
    {
        public List<WorkOrderInsertDocument> Documents { get; set; }

        public long? WorkOrderId { get; set; }
    }

    public class WorkOrderInsertDocument
    {
        public long? ServerId { get; set; }

        public string TemporaryFileName { get; set; }
    }
}
