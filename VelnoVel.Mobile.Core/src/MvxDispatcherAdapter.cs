using System;
using System.Threading.Tasks;
using MvvmCross.Base;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Runs MvvmCross's main-thread work through the app dispatcher. Without a dispatcher (a host with no UI thread)
	/// the work runs on the calling thread.
	/// </summary>
	public class MvxDispatcherAdapter : IMvxMainThreadDispatcher, IMvxMainThreadAsyncDispatcher
	{
		public MvxDispatcherAdapter(IDispatchOnUIThread dispatcher)
		{
			Dispatcher = dispatcher;
		}

		private IDispatchOnUIThread Dispatcher { get; }

		public bool IsOnMainThread => Dispatcher == null || Dispatcher.IsOnUIThread;

		public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
		{
			if (IsOnMainThread)
			{
				Run(action, maskExceptions);
			}
			else
			{
				Dispatcher.BeginInvoke(() => Run(action, maskExceptions));
			}
			return true;
		}

		public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
		{
			if (IsOnMainThread)
			{
				Run(action, maskExceptions);
				return Task.CompletedTask;
			}
			return Dispatcher.InvokeAsync(() => Run(action, maskExceptions));
		}

		private static void Run(Action action, bool maskExceptions)
		{
			try
			{
				action();
			}
			catch (Exception ex) when (maskExceptions)
			{
				Mxp.Logger.Error(ex, "Mxp: Exception masked in main thread action");
			}
		}
	}
}
