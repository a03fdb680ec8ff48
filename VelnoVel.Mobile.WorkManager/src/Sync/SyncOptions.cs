namespace VelnoVel.Mobile.WorkManager.Sync
{
	/// <summary>
	/// Options for one sync call; each constructor sets a single field and leaves the others at
	/// their defaults.
	/// </summary>
	public class SyncOptions
	{
		/// <summary>Creates an instance of SyncOptions</summary>
		public SyncOptions()
		{
		}

		/// <summary>Creates an instance of SyncOptions</summary>
		/// <param name="forceSync">Forces sync</param>
		public SyncOptions(bool forceSync)
		{
			ForceSync = forceSync;
		}

		/// <summary>Creates an instance of SyncOptions</summary>
		/// <param name="delayedExecutionInMinutes">The delayed execution in minutes</param>
		public SyncOptions(int delayedExecutionInMinutes)
		{
			DelayedExecutionInMinutes = delayedExecutionInMinutes;
		}

		/// <summary>Gets or sets the delayed execution in minutes</summary>
		public int DelayedExecutionInMinutes
		{
			get;
			set;
		}

		/// <summary>Indicates whether to skip document upload</summary>
		public bool SkipDocuments
		{
			get;
			set;
		}

		/// <summary>Indicates whether to force sync</summary>
		public bool ForceSync
		{
			get;
			set;
		}
	}
}
