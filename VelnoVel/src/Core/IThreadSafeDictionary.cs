/*
 * Extends IDictionary with an Add that takes a timeout and a MergeSafe method, and must be
 * disposed since it is IDisposable.
 */
using System;
using System.Collections.Generic;

namespace VelnoVel.Core
{
    public interface IThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDisposable
    {
        void Add(TKey key, TValue value, int timeout);
        void MergeSafe(TKey key, TValue newValue);
    }
}
