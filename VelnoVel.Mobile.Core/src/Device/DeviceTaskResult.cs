/*
 * Outcome codes held in IDeviceTaskExecutionResult.TaskResult: success, failure, denied access or
 * cancellation.
 */
namespace VelnoVel.Mobile.Core.Device
{
	public enum DeviceTaskResult
	{
		Success, 
		Failed, 
		AccessDenied, 
		Cancelled
	}
}
