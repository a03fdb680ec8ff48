/*
 * Generic contract for a keyed store: add or update, read with a fallback, remove and clear, for
 * one key or for a range of values.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Cache
{
    public interface IKeyValueCache<TKey, TValue>
    {
        IEnumerable<TValue> Values { get; }
        void AddOrUpdate(TKey key, TValue value);
        /// <summary>
        /// Range methods take only values; keySelector derives each value's key, so the key must be
        /// computable from the value itself.
        /// </summary>
        void AddOrUpdateRange(IEnumerable<TValue> values, System.Func<TValue, TKey> keySelector);
        void Clear();
        /// <summary>
        /// defaultValue is optional and becomes default(TValue), which is null for reference types,
        /// when the caller omits it.
        /// </summary>
        TValue Read(TKey key, TValue defaultValue = default);
        void Remove(TKey key);
        void RemoveRange(IEnumerable<TValue> values, System.Func<TValue, TKey> keySelector);
    }
}
