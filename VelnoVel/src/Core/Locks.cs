using System.Threading;

namespace VelnoVel.Core
{
    /// <summary>
    /// Holds a read lock from construction until disposed.
    /// </summary>
    public class ReadLock : LockBase
    {
        public ReadLock(ReaderWriterLockSlim @lock) : base(@lock)
        {
            GetReadLock();
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseReadLock();
        }
    }

    /// <summary>
    /// Holds an upgradeable read lock from construction until disposed; the holder may enter the
    /// write lock inside it.
    /// </summary>
    public class ReadUpgradeableLock : LockBase
    {
        public ReadUpgradeableLock(ReaderWriterLockSlim @lock) : base(@lock)
        {
            GetUpgradeableReadLock();
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseUpgradeableReadLock();
        }
    }

    /// <summary>
    /// Holds the write lock from construction until disposed. With a timeout the lock is tried for
    /// that many milliseconds only, and the scope goes on without it when it was not had.
    /// </summary>
    public class WriteLock : LockBase
    {
        public WriteLock(ReaderWriterLockSlim @lock) : base(@lock)
        {
            GetWriteLock();
        }

        public WriteLock(ReaderWriterLockSlim @lock, int timeout) : base(@lock)
        {
            GetWriteLock(timeout);
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseWriteLock();
        }
    }
}
