/*
 * Callbacks for a duration picker, reporting whole minutes or cancellation.
 */
namespace VelnoVel.Mobile.Core.Controls
{
	public interface IMxpDurationPickerListener
	{
		void OnDurationSet(int durationInMinutes);

		void OnCancel();
	}
}
