/*
 * No-op delay: ignores the duration and returns an already completed task.
 */
using System;
using System.Threading.Tasks;
namespace VelnoVel.Mobile.Core.Threading
{
	public class NullAsyncDelayer : IAsyncDelayer
	{
		public Task Delay(TimeSpan duration)
		{
			return Task.FromResult<object>(null);
		}
	}
}
