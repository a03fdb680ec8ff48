/*
 * Wraps a private Dictionary so several threads can share it, routing every member through one
 * ReaderWriterLockSlim. Lookups, counts and copies use a ReadLock so readers can overlap, while
 * each change uses a WriteLock. Direct enumeration is refused; callers take the Keys or Values
 * snapshots instead. Dispose clears the entries and then disposes the lock object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace VelnoVel.Core
{
    public class ThreadSafeDictionary<TKey, TValue> :  IThreadSafeDictionary<TKey, TValue>
    {
        /// <summary>
        /// The only store, kept private so every access to it passes through the lock.
        /// </summary>
        private readonly IDictionary<TKey, TValue> _dictionary;
        /// <summary>
        /// Set once disposal has run, so a second Dispose call returns early.
        /// </summary>
        private bool _disposed;
        private readonly ReaderWriterLockSlim _dictionaryLock;
        
        public ThreadSafeDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
            _dictionaryLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// The count can be stale once the read lock is released, so reading Count and then calling
        /// Add is not one atomic step.
        /// </summary>
        public virtual int Count
        {
            get
            {
                using (_ = new ReadLock(_dictionaryLock))
                {
                    return _dictionary.Count;
                }
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                using (_ = new ReadLock(_dictionaryLock))
                {
                    return _dictionary.IsReadOnly;
                }
            }
        }

        public virtual TValue this[TKey key]
        {
            get
            {
                // For a missing key the inner Dictionary throws KeyNotFoundException; TryGetValue
                // avoids that.
                using (_ = new ReadLock(_dictionaryLock))
                {
                    return _dictionary[key];                    
                }
            }
            set
            {
                // Adds or overwrites; unlike Add, an existing key is not an error.
                using (_ = new WriteLock(_dictionaryLock))
                {
                    _dictionary[key] = value;
                }                
            }
        }

        public virtual ICollection<TKey> Keys
        {
            get
            {
                using (_ = new ReadLock(_dictionaryLock))
                {
                    // The new List is filled while the read lock is held, giving a snapshot that
                    // callers can enumerate freely; later changes do not appear in it.
                    return new List<TKey>(_dictionary.Keys);
                }
            }
        }

        public virtual ICollection<TValue> Values
        {
            get
            {
                using (_ = new ReadLock(_dictionaryLock))
                {
                    return new List<TValue>(_dictionary.Values);
                }
            }
        }

        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            using (_ = new WriteLock(_dictionaryLock))
            {
                _dictionary.Add(item);
            }                
        }

        public virtual void Add(TKey key, TValue value)
        {
            using (_ = new WriteLock(_dictionaryLock))
            {
                // A duplicate key makes the inner Dictionary throw ArgumentException.
                _dictionary.Add(key, value);
            }
        }

        public void Add(TKey key, TValue value, int timeout)
        {
            // A timeout of zero or less fails here before any lock is requested, so Add(k, v, 0)
            // never reaches WriteLock.
            Check.Assert<ArgumentOutOfRangeException>(timeout > 0, () => "timeout needs to be a greater than zero");
            using (_ = new WriteLock(_dictionaryLock, timeout))
            {
                _dictionary.Add(key, value);
            }
        }

        public virtual void Clear()
        {
            using (_ = new WriteLock(_dictionaryLock))
            {
                _dictionary.Clear();
            }
        }

        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (_ = new ReadLock(_dictionaryLock))
            {
                return _dictionary.Contains(item);                
            }
        }

        public virtual bool ContainsKey(TKey key)
        {
            using (_ = new ReadLock(_dictionaryLock))
            {
                return _dictionary.ContainsKey(key);
            }
        }

        public virtual void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            using (_ = new ReadLock(_dictionaryLock))
            {
                _dictionary.CopyTo(array, arrayIndex);
            }
        }

        public virtual IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Both enumerators throw NotSupportedException, pointing callers to the Keys or Values
            // snapshots; the return below is never reached.
            ThrowCannotEnumerateException();
            return null;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            ThrowCannotEnumerateException();
            return null;
        }

        private void ThrowCannotEnumerateException()
        {
            throw new NotSupportedException("Cannot enumerate a thread-safe dictionary.  Instead, enumerate the keys or values collection.");
        }

        public void MergeSafe(TKey key, TValue newValue)
        {
            // Removal and re-adding share one write lock, so no reader sees the key missing in
            // between; a key holding 1 merged with 2 ends up holding 2, and an absent key is
            // simply added.
            using (_ = new WriteLock(_dictionaryLock))
            {
                if (_dictionary.ContainsKey(key))
                {
                    _dictionary.Remove(key);
                }
                _dictionary.Add(key, newValue);
            }
        }

        public virtual bool Remove(TKey key)
        {
            using (_ = new WriteLock(_dictionaryLock))
            {
                return _dictionary.Remove(key);                
            }        
        }

        public virtual bool Remove(KeyValuePair<TKey, TValue> item)
        {
            using (_ = new WriteLock(_dictionaryLock))
            {
                return _dictionary.Remove(item);                
            }
        }

        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            using (_ = new ReadLock(_dictionaryLock))
            {                
                // Unlike the indexer, a missing key returns false with value set to its default
                // instead of throwing.
                return _dictionary.TryGetValue(key, out value);                
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Clear takes the write lock itself, so it must run before the lock is disposed; a
                // disposed ReaderWriterLockSlim throws ObjectDisposedException.
                Clear();
                _dictionaryLock.Dispose();
            }

            _disposed = true;
        }
    }    
}
