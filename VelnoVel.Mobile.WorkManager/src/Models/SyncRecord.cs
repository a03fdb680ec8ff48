/*
 * A record that points at one work order and, optionally, one of that order's documents,
 * downtimes, tasks, task labour or task spares. Each factory sets WorkOrderId plus at most one
 * other id, and GetPath renders all six ids as readable text. Property setters go through
 * SetProperty on the base BindableObject.
 */
using VelnoVel.Core.Net.Http.Formatting;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class SyncRecord : VelnoVel.Mobile.Core.Models.BindableObject
    {
        private HttpSyncEntityBatchChangeContainer _content;
        private int? _documentId;
        private int? _id;
        private int? _taskId;
        private int? _taskLabourId;
        private int? _taskSpareId;
        private int? _workOrderDowntimeId;
        private int? _workOrderId;

        /// <summary>
        /// Ignore keeps the change container out of the SQLite table, so it reads back as null when
        /// a record is loaded from storage.
        /// </summary>
        [SQLite.Ignore]
        public HttpSyncEntityBatchChangeContainer Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        public int? DocumentId
        {
            get { return _documentId; }
            set { SetProperty(ref _documentId, value); }
        }

        public int? Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public int? TaskId
        {
            get { return _taskId; }
            set { SetProperty(ref _taskId, value); }
        }

        public int? TaskLabourId
        {
            get { return _taskLabourId; }
            set { SetProperty(ref _taskLabourId, value); }
        }

        public int? TaskSpareId
        {
            get { return _taskSpareId; }
            set { SetProperty(ref _taskSpareId, value); }
        }

        public int? WorkOrderDowntimeId
        {
            get { return _workOrderDowntimeId; }
            set { SetProperty(ref _workOrderDowntimeId, value); }
        }

        public int? WorkOrderId
        {
            get { return _workOrderId; }
            set { SetProperty(ref _workOrderId, value); }
        }

        /// <summary>
        /// The factories take non-nullable ints, so WorkOrderId is always set, while Id and the
        /// unused child ids are left null.
        /// </summary>
        public static SyncRecord CreateForWorkOrder(int workOrderId)
        {
            return new SyncRecord
            {
                WorkOrderId = workOrderId
            };
        }

        public static SyncRecord CreateForWorkOrderDocument(int workOrderId, int documentId)
        {
            return new SyncRecord
            {
                WorkOrderId = workOrderId,
                DocumentId = documentId
            };
        }

        public static SyncRecord CreateForWorkOrderDowntime(int workOrderId, int workOrderDowntimeId)
        {
            return new SyncRecord
            {
                WorkOrderId = workOrderId,
                WorkOrderDowntimeId = workOrderDowntimeId
            };
        }

        public static SyncRecord CreateForWorkTask(int workOrderId, int workTaskId)
        {
            return new SyncRecord
            {
                WorkOrderId = workOrderId,
                TaskId = workTaskId
            };
        }

        public static SyncRecord CreateForWorkTaskLabour(int workOrderId, int workTaskLabour)
        {
            return new SyncRecord
            {
                WorkOrderId = workOrderId,
                TaskLabourId = workTaskLabour
            };
        }

        public static SyncRecord CreateForWorkTaskSpare(int workOrderId, int workTaskSpareId)
        {
            return new SyncRecord
            {
                WorkOrderId = workOrderId,
                TaskSpareId = workTaskSpareId
            };
        }

        public string GetPath()
        {
            // Null ids render as empty text. For example, CreateForWorkOrderDocument(5, 9) gives
            // "WorkOrderId=5; DocumentId=9; TaskId=; TaskSpareId=; TaskLabourId=;
            // WorkOrderDowntimeId=;".
            return $"WorkOrderId={WorkOrderId}; DocumentId={DocumentId}; TaskId={TaskId}; TaskSpareId={TaskSpareId}; TaskLabourId={TaskLabourId}; WorkOrderDowntimeId={WorkOrderDowntimeId};";
        }
    }
}
