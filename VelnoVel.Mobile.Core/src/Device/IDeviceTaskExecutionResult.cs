/*
 * Shared result base for device tasks: a DeviceTaskResult outcome plus Notification reasons, with
 * cancel and fail calls that take a message.
 */
namespace VelnoVel.Mobile.Core.Device
{
    using VelnoVel.Core;

    public interface IDeviceTaskExecutionResult
	{
        Notification ResultReasons { get; set; }

		DeviceTaskResult TaskResult { get; set; }

        void CancelTask(string message);
		
        void FailTask(string message);
	}
}
