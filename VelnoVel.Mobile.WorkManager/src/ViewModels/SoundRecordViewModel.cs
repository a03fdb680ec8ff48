/*
 * Records a voice clip into a temporary file, plays it back, and saves it either as a work-order
 * document or as temporary media for a work-order creation flow. Commands drive an ISoundRecord
 * device object, and the view model registers as its listener so that OnPlaybackStopped can reset
 * the controls when playback ends. While recording or playing, a 100 ms periodic task polls
 * amplitude or position under a lock and updates bound properties; stopping cancels the shared
 * CancelTokenSource. InitializeFileAndMedia must run before recording so the device has a file
 * path to write to. Derived properties such as ReRecordEnabled and BottomPlayButtonVisible have no
 * backing field, so the setters they depend on raise their change notifications by hand.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Converters;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Events;
using VelnoVel.Mobile.Core.Messages;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Extensions;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using Mxp = VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	/// <summary>
	/// The enabled flags form a small state machine: every action method sets all six of them
	/// together, so the buttons shown always match one known device state.
	/// </summary>
	public class SoundRecordViewModel : MxpViewModel, ISoundRecordViewModel, ISoundRecordListener
	{
		/// <summary>
		/// Ten minutes. This value is only used to scale RecordDurationPercentage, so 3 minutes of
		/// recording gives 30.
		/// </summary>
		private const int MaxRecordDurationInMilliseconds = 600000;
		private int _amplitude;
		private bool _amplitudeVisible;
		private MvxSubscriptionToken _audioFocusLostEventToken;
		private SoundRecordContextMenu _contextMenu;
		private readonly IDocumentLauncher _documentLauncher;
		private SoundRecordDurationTimeColor _durationTimeColor;
		private string _durationTimeString;
		private readonly IFileRepository _fileRepository;

		/// <summary>
		/// Serialises the two polling callbacks, UpdateAmplitude and UpdatePlaybackDuration, which
		/// run on the periodic task rather than on the caller.
		/// </summary>
		private readonly object _lock = new object();
		private readonly IOfflineStore _offlineStore;
		private bool _pausePlaybackEnabled;
		private int _playbackDuration;
		private bool _playbackDurationVisible;
		private int _recordDurationPercentage;
		private bool _saveSoundRecordingEnabled;
		private SoundRecordingScreenStep _screenStep;
		private readonly ISoundRecord _soundRecord;
		private bool _soundRecordingControlVisible;
		private bool _startPlaybackEnabled;
		private bool _startRecordEnabled;
		/// <summary>
		/// Elapsed recording time is computed from this UTC timestamp, not from the device.
		/// </summary>
		private DateTime? _startRecordingTime;
		private string _stateMessage;
		private bool _stopPlaybackEnabled;
		private bool _stopRecordEnabled;
		/// <summary>
		/// Created once by InitializeFileAndMedia and reused across re-records. It is released by
		/// TerminateSoundRecord(true), which lets a later InitializeFileAndMedia create a fresh
		/// one.
		/// </summary>
		private IFile _temporarySoundRecordFile;
		/// <summary>
		/// Snapshot taken when playback starts. PlaybackSeek and UpdatePlaybackDuration both scale
		/// by it.
		/// </summary>
		private int _totalFileDurationInMilliSeconds;
		private string _totalRecordedTimeString;

		public SoundRecordViewModel(ISoundRecord soundRecord, IOfflineStore offlineStore,
			IDocumentLauncher documentLauncher, IFileRepository fileRepository)
		{
			_soundRecord = soundRecord;
			// Makes the device report back through OnPlaybackStopped and OnRecordingStopped.
			_soundRecord.SoundRecordListener = this;
			_offlineStore = offlineStore;
			_documentLauncher = documentLauncher;
			_fileRepository = fileRepository;

			StartSoundRecordCommand = new MvxCommand(StartSoundRecord);
			StopSoundRecordCommand = new MvxCommand(StopSoundRecord);
			StartSoundPlaybackCommand = new MvxCommand(StartSoundPlayback);
			StopSoundPlaybackCommand = new MvxCommand(StopSoundPlayback);
			PauseSoundPlaybackCommand = new MvxCommand(PauseSoundPlayback);
			SaveSoundRecordingCommand = new MvxAsyncCommand(SaveSoundAsync);
			ReRecordCommand = new MvxCommand(ReRecord);

			// Initial state: only recording can be started, because there is nothing yet to play
			// or save.
			StartRecordEnabled = true;
			StopRecordEnabled = false;
			StartPlaybackEnabled = false;
			PausePlaybackEnabled = false;
			StopPlaybackEnabled = false;
			SaveSoundRecordingEnabled = false;

			DurationTimeString = DurationStringFromMilliseconds(0);
			TotalRecordedTimeString = DurationTimeString;
			StateMessage = StateMessages.StartRecording;
			SoundRecordingControlVisible = true;
			ScreenStep = SoundRecordingScreenStep.Initial;

			ContextMenu = SoundRecordContextMenu.HideContextMenu;
			DurationTimeColor = SoundRecordDurationTimeColor.SuppressDurationTimeColor;
		}

		public int? WorkOrderId { get; private set; }
		public string WorkOrderCode { get; private set; }
		public int? WorkOrderCreateSoundTempFileId { get; private set; }

		public override void Initialise(IMxpBundle parameters)
		{
			base.Initialise(parameters);
			// A missing WorkOrderId defaults to 0, which SaveSoundAsync treats as "no work order".
			// The presence of TempFileId alone switches saving to work-order creation mode.
			WorkOrderId = parameters.Read("WorkOrderId", 0);
			WorkOrderCode = parameters.Read<string>("WorkOrderCode");
			WorkOrderCreateSoundTempFileId = parameters.Read<int?>("TempFileId");
		}

		public override void LoadState(IMxpBundle state)
		{
			base.LoadState(state);

			// Only the flags and identifiers are restored. Durations, the screen step and the
			// temporary file are not, so the keys here must stay in step with SaveState, including
			// the different key used for the temp file id.
			WorkOrderId = state.Read("WorkOrderId", 0);
			StartRecordEnabled = state.Read("StartRecordEnabled", false);
			StopRecordEnabled = state.Read("StopRecordEnabled", false);
			StartPlaybackEnabled = state.Read("StartPlaybackEnabled", false);
			PausePlaybackEnabled = state.Read("PausePlaybackEnabled", false);
			StopPlaybackEnabled = state.Read("StopPlaybackEnabled", false);
			SaveSoundRecordingEnabled = state.Read("SaveSoundRecordingEnabled", false);
			DurationTimeColor = state.Read("DurationTimeColor", SoundRecordDurationTimeColor.SuppressDurationTimeColor);
			WorkOrderCode = state.Read<string>("WorkOrderCode");
			WorkOrderCreateSoundTempFileId = state.Read<int?>("WorkOrderCreateSoundTempFileId");
		}

		public override void SaveState(IMxpBundle state)
		{
			base.SaveState(state);

			// Each key written here is read back by LoadState under the same name.
			state.Write("WorkOrderId", WorkOrderId);
			state.Write("StartRecordEnabled", StartRecordEnabled);
			state.Write("StopRecordEnabled", StopRecordEnabled);
			state.Write("StartPlaybackEnabled", StartPlaybackEnabled);
			state.Write("PausePlaybackEnabled", PausePlaybackEnabled);
			state.Write("StopPlaybackEnabled", StopPlaybackEnabled);
			state.Write("SaveSoundRecordingEnabled", SaveSoundRecordingEnabled);
			state.Write("DurationTimeColor", DurationTimeColor);
			state.Write("WorkOrderCode", WorkOrderCode);
			state.Write("WorkOrderCreateSoundTempFileId", WorkOrderCreateSoundTempFileId);
		}

		public override async Task StartAsync()
		{
			await base.StartAsync();

			// WorkOrder is needed later by CreateWorkOrderDocumentAsync when the recording is
			// saved to an existing work order.
			if (WorkOrderId.HasValue)
				WorkOrder = await _offlineStore.WorkOrders.FetchWorkOrderAsync(WorkOrderId.Value, true);
		}

		public IMvxCommand SaveSoundRecordingCommand { get; }
		public IMvxCommand StartSoundPlaybackCommand { get; }
		public IMvxCommand StartSoundRecordCommand { get; }
		public IMvxCommand StopSoundPlaybackCommand { get; }
		public IMvxCommand StopSoundRecordCommand { get; }

		/// <summary>
		/// Releases the device and deletes the temporary file only when neither recording nor
		/// playback is running, and returns true in that case. While either is active it does
		/// nothing and returns false, leaving the caller to decide what to do.
		/// </summary>
		public bool Cleanup()
		{
			if (_soundRecord.CurrentSoundRecordAction != SoundRecordAction.StartRecord &&
			    _soundRecord.CurrentSoundRecordAction != SoundRecordAction.StartPlayback)
			{
				TerminateSoundRecord(true);
				return true;
			}

			return false;
		}

		public void PlaybackSeek(int seekBarValue)
		{
			if (_soundRecord.CurrentSoundRecordAction == SoundRecordAction.StartPlayback ||
			    _soundRecord.CurrentSoundRecordAction == SoundRecordAction.PausePlayback)
			{
				// seekBarValue is a percentage of the total duration: 25 on an 80000 ms file seeks
				// to 20000 ms. It relies on _totalFileDurationInMilliSeconds, which is set when
				// playback starts.
				var seekValueInMilliSeconds = (int) (seekBarValue*(double) _totalFileDurationInMilliSeconds/100.0);
				_soundRecord.PlaybackSeekTo(seekValueInMilliSeconds);
			}
		}

		public int Amplitude
		{
			get { return _amplitude; }
			set { SetProperty(ref _amplitude, value); }
		}

		public bool AmplitudeVisible
		{
			get { return _amplitudeVisible; }
			set { SetProperty(ref _amplitudeVisible, value); }
		}

		public bool BottomPlayButtonVisible
		{
			// The play button at the bottom appears only on the playback layout, when the
			// recording controls are hidden. The setters of both inputs raise this property's
			// change notification.
			get { return StartPlaybackEnabled && !SoundRecordingControlVisible; }
		}

		public string DurationTimeString
		{
			get { return _durationTimeString; }
			set { SetProperty(ref _durationTimeString, value); }
		}

		public bool PausePlaybackEnabled
		{
			get { return _pausePlaybackEnabled; }
			set { SetProperty(ref _pausePlaybackEnabled, value); }
		}

		public ICommand PauseSoundPlaybackCommand { get; }

		public int PlaybackDuration
		{
			get { return _playbackDuration; }
			set { SetProperty(ref _playbackDuration, value); }
		}

		public bool PlaybackDurationVisible
		{
			get { return _playbackDurationVisible; }
			set { SetProperty(ref _playbackDurationVisible, value); }
		}

		public int RecordDurationPercentage
		{
			get { return _recordDurationPercentage; }
			set { SetProperty(ref _recordDurationPercentage, value); }
		}

		public ICommand ReRecordCommand { get; private set; }

		public bool ReRecordEnabled
		{
			get
			{
				// && binds tighter than ||. The button is enabled either when recording may start
				// from the playback layout, or when the recording controls are shown after a
				// recording has just been stopped.
				return StartRecordEnabled && !SoundRecordingControlVisible ||
				       SoundRecordingControlVisible && ScreenStep == SoundRecordingScreenStep.RecordingStopped;
			}
		}

		public bool SaveSoundRecordingEnabled
		{
			get { return _saveSoundRecordingEnabled; }
			set
			{
				SetProperty(ref _saveSoundRecordingEnabled, value);
				// Every assignment also pushes a context-menu presentation hint, so the save
				// action appears exactly while saving is allowed.
				ContextMenu = _saveSoundRecordingEnabled
					? SoundRecordContextMenu.ShowSaveAction
					: SoundRecordContextMenu.HideContextMenu;
			}
		}

		public SoundRecordingScreenStep ScreenStep
		{
			get { return _screenStep; }
			set
			{
				SetProperty(ref _screenStep, value);
				// ReRecordEnabled is computed from this value, so the binding has to be told when
				// it changes.
				OnPropertyChanged("ReRecordEnabled");
			}
		}

		public bool SoundRecordingControlVisible
		{
			get { return _soundRecordingControlVisible; }
			set
			{
				SetProperty(ref _soundRecordingControlVisible, value);
				OnPropertyChanged("ReRecordEnabled");
				OnPropertyChanged("BottomPlayButtonVisible");
			}
		}

		public bool StartPlaybackEnabled
		{
			get { return _startPlaybackEnabled; }
			set
			{
				SetProperty(ref _startPlaybackEnabled, value);
				OnPropertyChanged("BottomPlayButtonVisible");
			}
		}

		public bool StartRecordEnabled
		{
			get { return _startRecordEnabled; }
			set
			{
				SetProperty(ref _startRecordEnabled, value);
				OnPropertyChanged("ReRecordEnabled");
			}
		}

		public string StateMessage
		{
			get { return _stateMessage; }
			set { SetProperty(ref _stateMessage, value); }
		}

		public bool StopPlaybackEnabled
		{
			get { return _stopPlaybackEnabled; }
			set { SetProperty(ref _stopPlaybackEnabled, value); }
		}

		public bool StopRecordEnabled
		{
			get { return _stopRecordEnabled; }
			set { SetProperty(ref _stopRecordEnabled, value); }
		}

		public string TotalRecordedTimeString
		{
			get { return _totalRecordedTimeString; }
			set { SetProperty(ref _totalRecordedTimeString, value); }
		}

		public WorkOrder WorkOrder { get; set; }

		private CancellationTokenSource CancelTokenSource { get; set; }

		/// <summary>
		/// If recording is active, it stops, releases the device, deletes the temporary file and
		/// resets the UI. If playback is active, it stops and releases the device but keeps the
		/// file.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_soundRecord.CurrentSoundRecordAction == SoundRecordAction.StartRecord)
			{
				StopSoundRecord();
				TerminateSoundRecord(true);
				ReRecord();
			}

			if (_soundRecord.CurrentSoundRecordAction == SoundRecordAction.StartPlayback)
			{
				StopSoundPlayback();
				TerminateSoundRecord(false);
			}

			base.Dispose(disposing);
		}

		private void TerminateSoundRecord(bool deleteTemporarySoundRecordFile)
		{
			_soundRecord?.Dispose();
			if (deleteTemporarySoundRecordFile)
			{
				// Clearing the reference lets the next InitializeFileAndMedia create a new file.
				_temporarySoundRecordFile?.DeleteAsync();
				_temporarySoundRecordFile = null;
			}
		}

		private async Task<IFile> CreateTemporarySoundRecordFileAsync(Notification results)
		{
			// Starts as an empty launchable file. The device then records into its Path after
			// Initialize.
			var soundRecordFileName = "_TemporaryWorkManagerSoundRecordFile321.m4a";
			var soundRecordStream = new System.IO.MemoryStream();
			var documentFile = await _documentLauncher.CreateLaunchableFile(soundRecordFileName, soundRecordStream, results);
			return documentFile;
		}

		protected override NavigationRequest OnClose()
		{
			return new GoBackNavigationRequest("SoundRecordView");
		}

		protected override void OnSubscribeEvents()
		{
			base.OnSubscribeEvents();
			// Handled on the main thread because the handler executes commands that update bound
			// properties. The token is kept so that OnUnsubscribeEvents can end the subscription.
			_audioFocusLostEventToken =
				Mxp.Messenger.SubscribeOnMainThread<AudioFocusLostEvent>(OnAudioFocusLostEvent);
		}

		protected override void OnUnsubscribeEvents()
		{
			base.OnUnsubscribeEvents();
			_audioFocusLostEventToken.Dispose();
		}

		private string DurationStringFromMilliseconds(int milliseconds)
		{
			var duration = TimeSpan.FromMilliseconds(milliseconds);
			// Hours, minutes and seconds of the span; for example, 83000 ms gives "00:01:23".
			// Whole days are not shown, which is well beyond the recording limit.
			var durationString = duration.ToString(@"hh\:mm\:ss");
			return durationString;
		}

		private string GenerateSoundRecordingFileName()
		{
			// Produces WorkOrderCode, the resource label and a timestamp joined by underscores,
			// with ".m4a" appended. "hh" is the 12-hour clock, so morning and afternoon times
			// share hour digits.
			var newDocumentName = string.Format("{0}_{1}_{2}{3}", WorkOrderCode, AppResources.VoiceRecordingFileName,
				SystemTime.LocalNow().ToString("yyyyMMddhhmmss"), ".m4a");
			return newDocumentName;
		}

		/// <summary>
		/// Runs only while no temporary file is held, so repeated calls keep the same file. If
		/// creation reports errors, the device is not initialised and an error alert is shown
		/// instead.
		/// </summary>
		public async Task InitializeFileAndMedia()
		{
			Notification results = new Notification();
			if (_temporarySoundRecordFile == null)
			{
				_temporarySoundRecordFile = await CreateTemporarySoundRecordFileAsync(results);
				if (results.IsValid())
				{
					_soundRecord?.Initialize(_temporarySoundRecordFile.Path);
				}
				else
				{
					await ShowAlertAsync(new Alert(results.ToString(), AppResources.MessageCaptionError));
				}
			}
		}

		private void OnAudioFocusLostEvent(AudioFocusLostEvent @event)
		{
			// Audio focus loss pauses playback or stops recording, matching the action carried in
			// the event. Any other action is ignored.
			if (@event.Args.SoundRecordAction == SoundRecordAction.PausePlayback)
			{
				PauseSoundPlaybackCommand.Execute(null);
			}
			else if (@event.Args.SoundRecordAction == SoundRecordAction.StopRecord)
			{
				StopSoundRecordCommand.Execute(null);
			}
		}

		private void PauseSoundPlayback()
		{
			_soundRecord.PausePlayback();
			StateMessage = StateMessages.Paused;

			StartRecordEnabled = false;
			StopRecordEnabled = false;
			StartPlaybackEnabled = true;
			PausePlaybackEnabled = false;
			StopPlaybackEnabled = true;
			SaveSoundRecordingEnabled = true;

			// Passing false keeps the current playback position, so the progress bar stays where
			// playback paused.
			StopPlaybackDurationUpdate(false);
		}

		/// <summary>
		/// Resets only the UI to its initial step. The device and the temporary file are untouched,
		/// so the next recording writes into the same path.
		/// </summary>
		private void ReRecord()
		{
			PlaybackDurationVisible = false;
			SoundRecordingControlVisible = true;
			ScreenStep = SoundRecordingScreenStep.Initial;

			StateMessage = StateMessages.StartRecording;
			SaveSoundRecordingEnabled = false;

			DurationTimeString = DurationStringFromMilliseconds(0);
			DurationTimeColor = SoundRecordDurationTimeColor.SuppressDurationTimeColor;
		}

		private async Task SaveSoundAsync()
		{
			TemporaryFileInfo temporaryFileInfo = null;
			// A temp file id from the creation flow means the recording goes to temporary media
			// instead of a work-order document.
			var fromCreateWorkOrderWizard = WorkOrderCreateSoundTempFileId.HasValue;

			// The command stays bound even when saving is disabled, so this guard makes it a no-op
			// in that case.
			if (SaveSoundRecordingEnabled == false)
				return;

			var fileName = GenerateSoundRecordingFileName();
			// If the prompt is cancelled or left blank, the generated name is used and the save
			// still goes ahead.
			fileName = await PromptForFileName(fileName);

			Notification results = new Notification();
			if (_temporarySoundRecordFile != null)
			{
				// The recording is persisted only when a work order id other than 0 is held, or in
				// creation mode.
				if (WorkOrderId != 0 || fromCreateWorkOrderWizard)
				{
					await using (var inputStream = await _temporarySoundRecordFile.OpenAsync(System.IO.FileAccess.Read))
					{
						if (fromCreateWorkOrderWizard)
						{
							var result = await _fileRepository.SaveFileTempMediaAsync(UserProfileConnection.Id.Value, FileLocation.Temp, fileName, inputStream);
							results.AddRange(result.Notification);
							if (results.IsValid())
							{
								// The creation flow's TempFileId is carried along with the stored
								// path and size, so the receiver of the published event can link
								// the file.
								temporaryFileInfo = new TemporaryFileInfo()
								{
									TempFileId = WorkOrderCreateSoundTempFileId,
									FileNameAndExtension = System.IO.Path.GetFileName(result.FilePath),
									FilePath = result.FilePath,
									Size = result.ContentLength,
									UserProfileConnectionId = UserProfileConnection.Id.Value
								};
							}
						}
						else
						{
							await _offlineStore.Documents.CreateWorkOrderDocumentAsync(WorkOrder, fileName, inputStream, results, true);
						}

						if (results.IsValid())
						{
							await Mxp.Insights.Track("RecordingSaved");
						}
					}
				}
			}

			// On success the controls return to the pre-recording state. In creation mode the
			// result is published and the screen closes; otherwise the screen stays open.
			if (results.IsValid())
			{
				StartRecordEnabled = true;
				StopRecordEnabled = false;
				StartPlaybackEnabled = false;
				PausePlaybackEnabled = false;
				StopPlaybackEnabled = false;
				SaveSoundRecordingEnabled = false;

				if (fromCreateWorkOrderWizard)
				{
					Mxp.Messenger.Publish(new WorkOrderCreateSoundRecordEvent(this, new WorkOrderCreateSoundRecordEventArgs(temporaryFileInfo)));
					Close();
				}
			}
			else
			{
				// Errors are shown as a warning and the flags are left unchanged, so the user can
				// retry the save.
				await ShowAlertAsync(results.ToString(), AlertSeverity.Warning);
			}
		}

		private async Task<string> PromptForFileName(string fileName)
		{
			var prompt = new InputPrompt(AppResources.LabelSaveAs, String.Empty)
			{
				InitialText = fileName
			};
			var response = await ShowInputPromptAsync(prompt);
			if (response?.Confirmed == true && !String.IsNullOrWhiteSpace(response.Text))
			{
				// A confirmed, non-blank entry replaces the suggested name after passing through
				// FileNameExtension with ".M4A".
				return response.Text.FileNameExtension(".M4A");
			}
			return fileName;
		}

		private UserProfileConnection UserProfileConnection
		{
			// Read from app state on each access, not cached.
			get { return Mxp.App.State().ActiveUserProfileConnection; }
		}

		private void StartAmplitudeUpdate()
		{
			AmplitudeVisible = true;

			// One token source is shared by amplitude and playback polling. Each start replaces
			// it, and each stop cancels whichever source is current.
			CancelTokenSource = new CancellationTokenSource();

			// Ticks every 100 ms until the token is cancelled. Each tick also checks cancellation
			// inside the lock before touching properties.
			PeriodicTask.Run(() =>
				{
					UpdateAmplitude();
				},
				TimeSpan.FromMilliseconds(100),
				CancelTokenSource.Token);
		}

		private void StartPlaybackDurationUpdate()
		{
			PlaybackDurationVisible = true;
			// Taken before polling begins because UpdatePlaybackDuration divides by this value.
			_totalFileDurationInMilliSeconds = _soundRecord.GetTotalFileDurationInMilliSeconds;

			CancelTokenSource = new CancellationTokenSource();

			PeriodicTask.Run(() =>
				{
					UpdatePlaybackDuration();
				},
				TimeSpan.FromMilliseconds(100),
				CancelTokenSource.Token);
		}

		public SoundRecordContextMenu ContextMenu
		{
			get { return _contextMenu; }
			set
			{
				SetProperty(ref _contextMenu, value);
				// The hint lets the view rebuild its menu. It is sent on every assignment, even if
				// the value did not change.
				ChangePresentation(new SoundRecordContextMenuHint(this, _contextMenu));
			}
		}

		public SoundRecordDurationTimeColor DurationTimeColor
		{
			get { return _durationTimeColor; }
			set
			{
				SetProperty(ref _durationTimeColor, value);
				ChangePresentation(new SoundRecordDurationTimeColorHint(this, _durationTimeColor));
			}
		}

		private void StartSoundPlayback()
		{
			_soundRecord.StartPlayback();

			StateMessage = StateMessages.Playing;
			// Playback uses the initial step with the recording controls hidden, which switches
			// the layout to the playback view.
			ScreenStep = SoundRecordingScreenStep.Initial;
			SoundRecordingControlVisible = false;

			StartRecordEnabled = false;
			StopRecordEnabled = false;
			StartPlaybackEnabled = false;
			PausePlaybackEnabled = true;
			StopPlaybackEnabled = true;
			SaveSoundRecordingEnabled = false;

			StartPlaybackDurationUpdate();
		}

		private void StartSoundRecord()
		{
			// The recording controls are shown before the device starts, in case recording began
			// from the playback layout.
			SoundRecordingControlVisible = true;
			_soundRecord.StartRecording();

			StateMessage = StateMessages.BusyRecording;
			_startRecordingTime = DateTime.UtcNow;

			ScreenStep = SoundRecordingScreenStep.Recording;

			StartRecordEnabled = false;
			StopRecordEnabled = true;
			StartPlaybackEnabled = false;
			PausePlaybackEnabled = false;
			StopPlaybackEnabled = false;
			SaveSoundRecordingEnabled = false;

			PlaybackDurationVisible = false;
			// Tells the view, through a presentation hint, to colour the duration text normally
			// while recording.
			DurationTimeColor = SoundRecordDurationTimeColor.NormalDurationTimeColor;

			StartAmplitudeUpdate();
		}

		private void StopAmplitudeUpdate()
		{
			AmplitudeVisible = false;

			CancelTokenSource?.Cancel();

			Amplitude = 0;
		}

		private void StopPlaybackDurationUpdate(bool resetPlaybackDuration = true)
		{
			// The bar stays visible after stopping. Only the position is reset, and only when
			// asked.
			PlaybackDurationVisible = true;

			CancelTokenSource?.Cancel();

			if (resetPlaybackDuration)
				PlaybackDuration = 0;
		}

		private void StopSoundPlayback()
		{
			_soundRecord.StopPlayback();

			StateMessage = StateMessages.Stopped;

			StartRecordEnabled = true;
			StopRecordEnabled = false;
			StartPlaybackEnabled = true;
			PausePlaybackEnabled = false;
			StopPlaybackEnabled = false;
			SaveSoundRecordingEnabled = true;

			StopPlaybackDurationUpdate();
		}

		private void StopSoundRecord()
		{
			// Captures the final elapsed time before polling stops updating DurationTimeString.
			TotalRecordedTimeString = DurationTimeString;
			StopAmplitudeUpdate();

			StateMessage = StateMessages.Stopped;

			_soundRecord.StopRecording();
			StartRecordEnabled = true;
			StopRecordEnabled = false;
			StartPlaybackEnabled = true;
			PausePlaybackEnabled = false;
			StopPlaybackEnabled = false;
			SaveSoundRecordingEnabled = true;

			ScreenStep = SoundRecordingScreenStep.RecordingStopped;
		}

		private void UpdateAmplitude()
		{
			lock (_lock)
			{
				if (CancelTokenSource.IsCancellationRequested == false)
				{
					// Maps decibels linearly onto the meter: -20 dB gives 60 and 0 dB gives 100.
					Amplitude = 100 + 2*_soundRecord.GetSoundAmplitudeInDecibels;
					if (_startRecordingTime.HasValue)
					{
						var delta = DateTime.UtcNow - _startRecordingTime.Value;
						DurationTimeString = DurationStringFromMilliseconds((int) delta.TotalMilliseconds);
						// The share of the ten-minute limit used so far; for example, 90000 ms
						// elapsed gives 15.
						RecordDurationPercentage = (int) (delta.TotalMilliseconds*100.0/MaxRecordDurationInMilliseconds);
					}
				}
			}
		}

		private void UpdatePlaybackDuration()
		{
			lock (_lock)
			{
				if (CancelTokenSource.IsCancellationRequested == false)
				{
					var currentPositionInMilliSeconds = _soundRecord.GetCurrentPositionInMilliSeconds;
					// Position as a fraction of the total length: 30000 of 120000 ms gives 0.25,
					// so PlaybackDuration becomes 25.
					var currentPositionAsPercentage = (double) currentPositionInMilliSeconds/
					                                  _totalFileDurationInMilliSeconds;
					PlaybackDuration = (int) (100.0*currentPositionAsPercentage);
					DurationTimeString = DurationStringFromMilliseconds(currentPositionInMilliSeconds);
				}
			}
		}

		/// <summary>
		/// The device calls this when playback ends on its own. It sets the same controls as
		/// StopSoundPlayback but does not call StopPlayback, and it also resets the shown time to
		/// zero.
		/// </summary>
		public void OnPlaybackStopped()
		{
			StopPlaybackDurationUpdate();

			StartRecordEnabled = true;
			StopRecordEnabled = false;
			StartPlaybackEnabled = true;
			PausePlaybackEnabled = false;
			StopPlaybackEnabled = false;
			SaveSoundRecordingEnabled = true;

			DurationTimeString = DurationStringFromMilliseconds(0);
			StateMessage = StateMessages.Stopped;
		}

		/// <summary>
		/// Left empty; StopSoundRecord already updates the UI when recording is stopped from this
		/// side.
		/// </summary>
		public void OnRecordingStopped()
		{
		}

		/// <summary>
		/// Static initialisers read the resources once, when this class is first used, so later
		/// resource changes are not picked up.
		/// </summary>
		public static class StateMessages
		{
			public static string BusyRecording = AppResources.MessageBusyRecording;
			public static string Paused = AppResources.MessagePaused;
			public static string Playing = AppResources.MessagePlaying;
			public static string StartRecording = AppResources.MessageStartRecording;
			public static string Stopped = AppResources.MessageStopped;
		}
	}
}
