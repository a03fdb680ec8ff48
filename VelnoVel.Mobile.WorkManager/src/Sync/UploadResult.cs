/*
 * Describes the outcome of uploading one change, with the Notification holding any failures. The
 * constructor is private and only the three factories call it, so at most one flag is true: Build
 * sets neither, and each of the other factories sets one.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Sync
{
	public class UploadResult
	{
		private UploadResult(bool changeSkipped, bool workOrderOutOfRange, Notification notification)
		{
			ChangeSkipped = changeSkipped;
			Notification = notification;
			WorkOrderOutOfRange = workOrderOutOfRange;
		}

		public bool ChangeSkipped { get; }
		public Notification Notification { get; }
		public bool WorkOrderOutOfRange { get; }

		public static UploadResult Build(Notification notification)
		{
			return new UploadResult(false, false, notification);
		}

		public static UploadResult BuildForOutOfRange(Notification notification)
		{
			return new UploadResult(false, true, notification);
		}

		public static UploadResult BuildForSkipped(Notification notification)
		{
			return new UploadResult(true, false, notification);
		}
	}
}
