/*
 * Spares lists keyed by SparesCacheKey, capped at 40 entries unless the constructor is given
 * another limit.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public class SparesCache : KeyValueCache<SparesCacheKey, List<WorkTaskSpare>>, ISparesCache
    {
        public SparesCache(int cachingLimit = 40) : base(cachingLimit) { }
    }
}
