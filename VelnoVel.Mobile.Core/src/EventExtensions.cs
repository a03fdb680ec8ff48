/*
 * Helpers that raise events only when a handler is attached; the UI-thread variants queue the call
 * through BeginInvoke on Mxp.Dispatcher, or call the handler directly when no dispatcher is set.
 */
using System;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core
{
	public static class EventExtensions
	{
		public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
			where T : EventArgs
		{
			if (handler != null)
				handler (sender, e);
		}

		public static void Raise(this EventHandler handler, object sender, EventArgs e)
		{
			if (handler != null)
				handler (sender, e);
		}

		public static void RaiseOnUIThread<T>(this EventHandler<T> handler, object sender, T e)
			where T : EventArgs
		{
			if (handler != null)
			{
				var scheduler = Mxp.Dispatcher;
				// With no dispatcher, the handler runs on the calling thread before this method
				// returns.
				if (scheduler == null)
					handler (sender, e);
				else
					scheduler.BeginInvoke(() => handler (sender, e));
			}
		}

		public static void RaiseOnUIThread(this EventHandler handler, object sender, EventArgs e)
		{
			if (handler != null)
			{
				var scheduler = Mxp.Dispatcher;
				if (scheduler == null)
					handler (sender, e);
				else
					scheduler.BeginInvoke(() => handler (sender, e));
			}
		}
	}
}
