/*
 * Wraps an action to run on Dispose; once it returns, the action is cleared so repeat calls do
 * nothing.
 */
using System;

namespace VelnoVel.Mobile.Core
{
	public class DisposableAction : IDisposable
	{
		public DisposableAction(Action action)
		{
			Action = action;
		}

		public void Dispose ()
		{
			if (Action != null)
				Action ();
			Action = null;
		}

		Action Action { get; set; }

		public static IDisposable Empty()
		{
			return new DisposableAction (null);
		}

	}
}
