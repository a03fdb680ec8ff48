using VelnoVel.Mobile.WorkManager.Models;
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    /// <summary>
    /// Spare lists keyed by work order or by task (see SparesCacheKeyFactory).
    /// </summary>
    public interface ISparesCache : IKeyValueCache<SparesCacheKey, List<WorkTaskSpare>>
    {
    }
}
