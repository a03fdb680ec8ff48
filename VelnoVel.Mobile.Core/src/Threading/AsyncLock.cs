/*
 * Async mutual exclusion on a one-slot semaphore. LockAsync yields an IDisposable whose Dispose
 * releases the slot, so callers hold the lock within a using block.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
namespace VelnoVel.Mobile.Core.Threading
{
	public sealed class AsyncLock
	{
		private sealed class Releaser : IDisposable
		{
			private readonly AsyncLock _toRelease;
			internal Releaser(AsyncLock toRelease)
			{
				this._toRelease = toRelease;
			}
			public void Dispose()
			{
				this._toRelease._semaphore.Release();
			}
		}
		private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
		private readonly Task<IDisposable> _releaser;
		public AsyncLock()
		{
			// One releaser task is built once and reused for every acquisition.
			this._releaser = Task.FromResult<IDisposable>(new AsyncLock.Releaser(this));
		}
		public Task<IDisposable> LockAsync()
		{
			Task task = this._semaphore.WaitAsync();
			if (!task.IsCompleted)
			{
				// On contention, a synchronous continuation hands back the same cached releaser
				// once the wait completes.
				return task.ContinueWith<IDisposable>((Task _, object state) => (IDisposable)state, this._releaser.Result, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
			}
			return this._releaser;
		}
	}
}
