/*
 * Base for disposable lock scopes over a ReaderWriterLockSlim passed to the constructor.
 * Subclasses implement Dispose(bool) and use the protected helpers to enter and leave read,
 * upgradeable-read or write mode.
 */
using System.Threading;

namespace VelnoVel.Core
{
    public abstract class LockBase : System.IDisposable
    {
        protected abstract void Dispose(bool disposing);

        protected LockBase(ReaderWriterLockSlim @lock)
        {
            Check.ArgumentNotNull(@lock, "lock");
            this.Lock = @lock;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected ReaderWriterLockSlim Lock
        {
            get;
            private set;
        } 

        protected void GetReadLock()
        {
            // This retries a 1 ms TryEnter until it succeeds, so it can wait without limit.
            for (var i = false; !i; i = this.Lock.TryEnterReadLock(1)) {}
        }

        protected void GetUpgradeableReadLock()
        {
            for (var i = false; !i; i = this.Lock.TryEnterUpgradeableReadLock(1)) {}
        }

        protected void GetWriteLock()
        {
            for (var i = false; !i; i = this.Lock.TryEnterWriteLock(1)) {}
        }

        protected void GetWriteLock(int timeout)
        {
            // This gives up after the given number of milliseconds and throws TimeoutException.
            if (!this.Lock.TryEnterWriteLock(timeout))
                throw new System.TimeoutException("The write lock could not be acquired within the timeout.");
        }

        protected void ReleaseLock()
        {
            // A write lock entered from an upgradeable read must be exited first, or
            // ReaderWriterLockSlim throws. The Held checks apply to the calling thread, so any
            // mode it does not hold is skipped.
            ReleaseWriteLock();
            ReleaseUpgradeableReadLock();
            ReleaseReadLock();
        }

        protected void ReleaseReadLock()
        {
            if (this.Lock.IsReadLockHeld)
                this.Lock.ExitReadLock();        
        }
        
        protected void ReleaseUpgradeableReadLock()
        {
            if (this.Lock.IsUpgradeableReadLockHeld)
                this.Lock.ExitUpgradeableReadLock();        
        }

        protected void ReleaseWriteLock()
        {
            if (this.Lock.IsWriteLockHeld)
                this.Lock.ExitWriteLock();
        }


    }
}
