/*
 * Keeps a size-capped map from key to value in a ConcurrentDictionary, and concrete caches
 * configure it only by passing a limit. Adds go through AddOrUpdate, which evicts one entry when a
 * new key would push the count past the limit. The range helpers loop over the single-key methods
 * using a key selector that the caller supplies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public abstract class KeyValueCache<TKey, TValue> : IKeyValueCache<TKey, TValue>
    {
        /// <summary>
        /// Maximum entry count. With a limit of 20 and 20 keys held, adding a 21st key evicts one
        /// entry first, so the count stays at 20; replacing a key already held evicts nothing.
        /// </summary>
        private readonly int _cachingLimit;

        private readonly ConcurrentDictionary<TKey, TValue> _cache = new ConcurrentDictionary<TKey, TValue>();

        protected KeyValueCache(int cachingLimit)
        {
            _cachingLimit = cachingLimit;
        }

        public IEnumerable<TValue> Values => _cache.Values ?? new Collection<TValue>();

        public void AddOrUpdate(TKey key, TValue value)
        {
            // If we have exceeded the cache limit, remove at least the first entry.
            if (_cache.Count >= _cachingLimit && _cache.ContainsKey(key) == false)
            {
                // Eviction takes whichever key the dictionary enumerates first, and
                // ConcurrentDictionary does not tie that order to insertion order.
                var first = _cache.Keys.FirstOrDefault();

                Remove(first);
            }

            Remove(key); // Having an existing key adds again under new hashcode
            _cache.TryAdd(key, value);
        }

        public void AddOrUpdateRange(IEnumerable<TValue> values, Func<TValue, TKey> keySelector)
        {
            foreach (var value in values)
            {
                AddOrUpdate(keySelector(value), value);
            }
        }

        public void Clear()
        {
            _cache.Clear();
        }

        public TValue Read(TKey key, TValue defaultValue = default)
        {
            if (_cache.TryGetValue(key, out var value) == false)
            {
                return defaultValue;
            }

            return value;
        }

        public void Remove(TKey key)
        {
            _cache.TryRemove(key, out _);
        }

        public void RemoveRange(IEnumerable<TValue> values, Func<TValue, TKey> keySelector)
        {
            foreach (var value in values)
            {
                Remove(keySelector(value));
            }
        }
    }
}
