/*
 * Sorts ChangeType values into three nested groups and maps work order actions to the mobile
 * status each one leads to. Each repeatable change is also a work order action, and each action is
 * also a record change. Create and Save count only as record changes.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
	public static class ChangeTypeExtensions
	{
		public static bool IsRepeatableChange(this ChangeType changeType)
		{
			switch (changeType)
			{
				case ChangeType.Start:
				case ChangeType.Pause:
				case ChangeType.Resume:
				case ChangeType.Stop:
				return true;

				default:
				return false;
			}
		}

		public static bool IsWorkOrderAction(this ChangeType changeType)
		{
			switch (changeType)
			{
				case ChangeType.Read:
				case ChangeType.Start:
				case ChangeType.Pause:
				case ChangeType.Resume:
				case ChangeType.Stop:
				case ChangeType.SignOff:
				case ChangeType.Submit:
				return true;

				default:
				return false;
			}
		}

		public static bool IsWorkOrderRecordChange(this ChangeType changeType)
		{
			switch (changeType)
			{
				case ChangeType.Create:
				case ChangeType.Read:
				case ChangeType.Start:
				case ChangeType.Pause:
				case ChangeType.Resume:
				case ChangeType.Stop:
				case ChangeType.Save:
				case ChangeType.SignOff:
				case ChangeType.Submit:
				return true;

				default:
				return false;
			}
		}

		/// <summary>
		/// Start and Resume both lead to Started, and SignOff and Submit both lead to Completed.
		/// The values that map without throwing are exactly those IsWorkOrderAction accepts. Any
		/// other value, such as Create or Save, throws InvalidOperationException.
		/// </summary>
		public static MobileStatus NewMobileStatus(this ChangeType changeType)
		{
			switch (changeType)
			{
				case ChangeType.Read:
				return MobileStatus.NotStarted;
				case ChangeType.Start:
				case ChangeType.Resume:
				return MobileStatus.Started;
				case ChangeType.Pause:
				return MobileStatus.Paused;
				case ChangeType.Stop:
				return MobileStatus.AwaitingCompletion;
				case ChangeType.SignOff:
				case ChangeType.Submit:
				return MobileStatus.Completed;
				default:
				throw new System.InvalidOperationException(string.Format("Mobile change type {0} cannot be mapped to a new mobile status.", changeType));
			}
		}
	}
}
