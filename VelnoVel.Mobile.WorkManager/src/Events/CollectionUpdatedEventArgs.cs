using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Tasks;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Events
{
	/// <summary>
	/// Generic payload for a refreshed set of records of type T.
	/// </summary>
	public class CollectionUpdatedEventArgs<T>
	{
		/// <summary>
		/// By default the update is served from cached local data; pass true to force reloading
		/// from the server.
		/// </summary>
		public CollectionUpdatedEventArgs(IList<T> records, bool updateFromServer = false)
		{
			Records = records;
			UpdateFromServer = updateFromServer;
		}
		
		public IList<T> Records { get; }

		/// <summary>
		/// Indicates whether handler should update tasks from server if local
		/// data has been previously cached (avoids having to make another
		/// web request if local data is already know to be up to date)
		///
		/// Example: On server sync, tasks need to be reloaded since they
		/// are not cached for every work order, so the sync event will pass
		/// this value as true to indicate that the task list should be updated
		/// whether local data is cached or not for the given work order
		/// </summary>
		public bool UpdateFromServer { get; }
	}
	
}
