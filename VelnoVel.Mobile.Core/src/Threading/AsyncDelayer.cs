/*
 * Real delay: returns a Task.Delay task that completes after the given duration.
 */
using System;
using System.Threading.Tasks;
namespace VelnoVel.Mobile.Core.Threading
{
	public class AsyncDelayer : IAsyncDelayer
	{
		public Task Delay(TimeSpan duration)
		{
			return Task.Delay(duration);
		}
	}
}
