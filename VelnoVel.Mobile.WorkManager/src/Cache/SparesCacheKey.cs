/*
 * Names a cached spares list by exactly one of a work order server id or a task id, as the
 * constructor asserts.
 */
using System;
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public struct SparesCacheKey : IComparable
    {
        private readonly int? _taskId;
        private readonly long? _workOrderServerId;

        public SparesCacheKey(long? workOrderServerId, int? taskId)
        {
            Check.Assert(workOrderServerId != null || taskId != null,
                () => "Either workOrderServerId or taskId must be specified");
            Check.Assert(workOrderServerId == null || taskId == null,
                () => "Either workOrderServerId or taskId must be specified, not both");

            _workOrderServerId = workOrderServerId;
            _taskId = taskId;
        }

        /// <summary>
        /// Work order 12 gives "12_" and task 7 gives "_7", so the two kinds never share a string.
        /// </summary>
        public string Key => $"{_workOrderServerId}_{_taskId}";

        public int CompareTo(object obj)
        {
            var cacheKey = (SparesCacheKey)obj;
            // Returns 0 for equal Key strings and 1 otherwise, never a negative value.
            return Key == cacheKey.Key ? 0 : 1;
        }
    }
}
