using System;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Extensions;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Links;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using static VelnoVel.Mobile.Core.Mxp;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	/// <summary>
	/// View-model for the user profile set-up screen. It loads the single stored profile, or starts
	/// a new one named from the activation invitation, and shows edit actions while there are
	/// unsaved changes.
	/// </summary>
	public class UserProfileViewModel : MxpViewModel<Models.UserProfile>, IUserProfileViewModel
	{
		/// <summary>
		/// The <see cref="ActivateUserLink" />
		/// </summary>
		private ActivateUserLink _activateUserLink;

		/// <summary>
		/// The <see cref="ContextMenu" />
		/// </summary>
		private UserProfileContextMenu _contextMenu;

		#region Fields

		private readonly IOfflineStore _offlineStore;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initialises a new instance of the <see cref="UserProfileViewModel" /> class.
		/// </summary>
		/// <param name="offlineStore">The <see cref="IOfflineStore" /> instance.</param>
		public UserProfileViewModel(IOfflineStore offlineStore, ISaveWorkManagerStateCommand saveStateCommand)
		{
			_offlineStore = offlineStore;

			SaveUserProfileCommand = new MvvmCross.Commands.MvxAsyncCommand(SaveChangesAsync);
			DiscardChangesCommand = new MvvmCross.Commands.MvxAsyncCommand<bool>(DiscardChangesAsync);
			// Next runs the same save as SaveUserProfileCommand. Moving on to connection setup
			// happens in OnAfterSaveChangesAsync, and only when StartupView is UserProfile.
			NextCommand = new MvvmCross.Commands.MvxAsyncCommand(SaveChangesAsync);
			ShowHelpCommand = new MvvmCross.Commands.MvxCommand(ShowHelp);
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Initialises the instance when the view-model is activated.
		/// </summary>
		/// <param name="parameters">The <see cref="IMxpBundle" />.</param>
		public override void Initialise(IMxpBundle parameters)
		{
			base.Initialise(parameters);

			// Each key is read only when present, so a bundle without it leaves the current value
			// unchanged instead of resetting it to the default.
			if (parameters.Data.ContainsKey("StartupView"))
			{
				StartupView = parameters.Read("StartupView", StartupView.None);
			}
			if (parameters.Data.ContainsKey("ActivateUserLink"))
			{
				_activateUserLink = parameters.Read<ActivateUserLink>("ActivateUserLink", null);
			}
		}

		/// <summary>
		/// Restores state of the instance when the app has shut down and is then re-activated.
		/// </summary>
		/// <param name="state">The <see cref="IMxpBundle" /> object that represents a state.</param>
		public override void LoadState(IMxpBundle state)
		{
			base.LoadState(state);

			// Only StartupView is restored here. The activation link is not written to state, so
			// after a restore a new profile starts with no invited names.
			StartupView = state.Read("StartupView", StartupView.None);
		}

		/// <summary>
		/// Called when the instance is paused and ready to save state if necessary.
		/// </summary>
		/// <param name="state">The <see cref="IMxpBundle" /> object where the state has be stored.</param>
		public override void SaveState(IMxpBundle state)
		{
			base.SaveState(state);

			state.Write("StartupView", StartupView);
		}

		/// <summary>
		/// Initialises the instance background tasks once the view is visible.
		/// </summary>
		/// <returns>The <see cref="Task" /> object representing the asynchronous operation.</returns>
		public override async Task StartAsync()
		{
			// The fetch waits until the view is visible and uses the link captured in Initialise,
			// so Initialise must run first.
			await FetchUserProfileAsync(_activateUserLink);
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Gets or sets <see cref="UserProfileContextMenu" />.
		/// </summary>
		public UserProfileContextMenu ContextMenu
		{
			get => _contextMenu;
			set
			{
				// The presentation hint is sent only when the menu value actually changes. Setting
				// the same value again sends nothing.
				if (SetProperty(ref _contextMenu, value))
					ChangePresentation(new UserProfileContextMenuHint(this, _contextMenu));
			}
		}

		/// <summary>
		/// Gets the <see cref="MvvmCross.Commands.IMvxAsyncCommand" /> to discard changes.
		/// </summary>
		public MvvmCross.Commands.IMvxAsyncCommand<bool> DiscardChangesCommand { get; }

		/// <summary>
		/// Gets whether user profile is being added.
		/// </summary>
		public bool IsAddUserProfile => StartupView == StartupView.UserProfile;

		/// <summary>
		/// Gets the <see cref="MvvmCross.Commands.IMvxCommand" /> to go to the next step at the set-up.
		/// </summary>
		public MvvmCross.Commands.IMvxCommand NextCommand { get; }

		/// <summary>
		/// Gets the <see cref="MvvmCross.Commands.IMvxAsyncCommand" /> to save the user profile.
		/// </summary>
		public MvvmCross.Commands.IMvxAsyncCommand SaveUserProfileCommand { get; }

		/// <summary>
		/// Gets the <see cref="MvvmCross.Commands.IMvxCommand" /> to show help.
		/// </summary>
		public MvvmCross.Commands.IMvxCommand ShowHelpCommand { get; }

		/// <summary>
		/// Gets <see cref="VelnoVel.Mobile.WorkManager.StartupView" />.
		/// </summary>
		public StartupView StartupView { get; private set; }

		/// <summary>
		/// Gets the view title.
		/// </summary>
		public string Title => IsAddUserProfile ? AppResources.LabelAddUserProfile : AppResources.LabelUserProfile;

		/// <summary>
		/// Gets and sets <see cref="Models.UserProfile" />.
		/// </summary>
		public Models.UserProfile UserProfile
		{
			get => Model;
			set => Model = value;
		}

		#endregion Properties

		#region Instance methods

		/// <summary>
		/// Contains custom processing after changes performed by the task are saved.
		/// </summary>
		/// <returns>The current <see cref="Notification" />.</returns>
		protected override async Task<Notification> OnAfterSaveChangesAsync()
		{
			// Only the add flow moves on. Here UserProfile.Id is read with .Value, so the save
			// must have given the profile an id. Editing an existing profile stays on this view.
			if (StartupView == StartupView.UserProfile)
			{
				// Replace the view after a new user profile is saved
				Mxp.App.NavigationService().ShowCreateUserProfileConnectionAtStartup(UserProfile.Id.Value, false, _activateUserLink);
				// The connection view is shown before this one closes, so this view is replaced
				// rather than returned to.
				Close();
			}

			return await base.OnAfterSaveChangesAsync();
		}

		/// <summary>
		/// Contains custom processing when the view-model is closed.
		/// </summary>
		/// <returns>The navigation requests.</returns>
		protected override NavigationRequest OnClose()
		{
			// The edit actions are hidden before going back, so they do not remain on screen after
			// this view closes.
			ContextMenu = UserProfileContextMenu.HideContextMenu;

			return new GoBackNavigationRequest("UserProfileView");
		}

		/// <summary>
		/// Event handler that fires when HasChanges property has changed.
		/// </summary>
		protected override void OnHasChangesChanged()
		{
			UpdateStateRules();
		}

		/// <summary>
		/// Event handler that fires when model has changed.
		/// </summary>
		protected override void OnModelChanged()
		{
			// UserProfile wraps Model, so bindings to UserProfile are told about the change here.
			OnPropertyChanged("UserProfile", false);
			// A new model can change HasChanges, so the menu is worked out again.
			UpdateStateRules();
		}

		/// <summary>
		/// Contains the custom model save code.
		/// </summary>
		/// <returns>The current <see cref="Notification" />.</returns>
		protected override async Task<Notification> OnSaveChangesAsync()
		{
			Notification results = Notification.Success();

			results.AddRange(await _offlineStore.UserProfiles.SaveUserProfileAsync(UserProfile));

			return results;
		}

		/// <summary>
		/// Fetches or creates new user profile.
		/// </summary>
		/// <param name="activateUserLink">The user activation link or null.</param>
		/// <returns>The <see cref="Task"/> object representing the asynchronous operation.</returns>
		private async Task FetchUserProfileAsync(ActivateUserLink activateUserLink)
		{
			var notification = new Notification();
			// The notification filled by the fetch is not checked, so a failed fetch is handled
			// the same as having no stored profile.
			UserProfile = await _offlineStore.UserProfiles.FetchSingleUserProfileAsync(notification);

			if (UserProfile == null)
			{
				// With no stored profile and no activation link, the names stay null.
				UserProfile = new Models.UserProfile();
				UserProfile.FirstName = activateUserLink?.FirstName;
				UserProfile.LastName = activateUserLink?.LastName;
			}
		}

		/// <summary>
		/// Opens help page.
		/// </summary>
		private void ShowHelp()
		{
			Mxp.App.NavigationService().ShowHelpPage(HelpPage.GettingStarted, HelpPageMode.GeneralUse);
		}

		/// <summary>
		/// Updates the state transition rules.
		/// </summary>
		private void UpdateStateRules()
		{
			// The menu is set on the dispatcher because these change events may be raised off the
			// UI thread. HasChanges is read when the queued action runs, not when it is queued.
			Dispatcher.BeginInvoke(() =>
			{
				if (HasChanges)
				{
					ContextMenu = UserProfileContextMenu.ShowUserProfileEditActions;
				}
				else
				{
					ContextMenu = UserProfileContextMenu.HideContextMenu;
				}
			});
		}

		#endregion Instance methods
	}
}
