namespace VelnoVel.Mobile.WorkManager.Models
{
    /// <summary>
    /// Values of WorkTask.TaskSchedulingKind as the server sends them; PLANNED marks a recurring
    /// (planned) task.
    /// </summary>
    public enum WorkTaskSchedulingKind
    {
        PLANNED = 1
    }
}
