/*
 * Contract for recording and playing back sound through start and stop commands for both recording
 * and playback, a save command and a read-only duration colour. InitializeFileAndMedia is async,
 * PlaybackSeek takes an int progress, and Cleanup returns a bool.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISoundRecordViewModel : IMxpViewModel
    {
        SoundRecordDurationTimeColor DurationTimeColor { get; }
        IMvxCommand SaveSoundRecordingCommand { get; }
        IMvxCommand StartSoundPlaybackCommand { get; }
        IMvxCommand StartSoundRecordCommand { get; }
        IMvxCommand StopSoundPlaybackCommand { get; }
        IMvxCommand StopSoundRecordCommand { get; }

        bool Cleanup();
        Task InitializeFileAndMedia();
        void PlaybackSeek(int progress);
    }
}
