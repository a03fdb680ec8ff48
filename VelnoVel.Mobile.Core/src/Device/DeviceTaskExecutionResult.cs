namespace VelnoVel.Mobile.Core.Device
{
    using VelnoVel.Core;

    /// <summary>
    /// Starts as a success with no reasons. Cancelling records the message as information, failing records it as an
    /// error, so only a failure makes ResultReasons invalid.
    /// </summary>
    public class DeviceTaskExecutionResult : IDeviceTaskExecutionResult
    {
        public DeviceTaskExecutionResult()
        {
            ResultReasons = new Notification();
            TaskResult = DeviceTaskResult.Success;
        }

        public Notification ResultReasons { get; set; }

        public DeviceTaskResult TaskResult { get; set; }

        public void CancelTask(string message)
        {
            TaskResult = DeviceTaskResult.Cancelled;
            ResultReasons.Add(new NotificationItem(message, SeverityType.Information));
        }

        public void FailTask(string message)
        {
            TaskResult = DeviceTaskResult.Failed;
            ResultReasons.Add(new NotificationItem(message, SeverityType.Error));
        }
    }
}
