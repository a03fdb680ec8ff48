/*
 * The kind of change in a sync record, numbered 0 to 2, with the entity letters I, U and D.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public enum SyncRecordChangeType
    {
        [EntityValue('I')] Insert = 0,
        [EntityValue('U')] Update = 1,
        [EntityValue('D')] Delete = 2
    }
}
