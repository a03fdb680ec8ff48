/*
 * Steps are numbered from 1, so the default value 0 matches no named step.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public enum SoundRecordingScreenStep
    {
        Initial = 1,
        Recording = 2,
        RecordingStopped = 3
    }
}
