/*
 * Shows, creates, edits and deletes a single downtime entry of a work order, backed by an offline
 * store. Initialise reads the downtime and work order id from the bundle. StartAsync fetches the
 * work order to decide whether editing is allowed and, when no downtime was passed in, builds a
 * new one stamped with the current UTC time and marked as changed. Each change to the model or its
 * HasChanges flag runs UpdateMenuState, which sets ContextMenu and so pushes a presentation hint
 * to the view. A time loss reason arrives as a messenger event after the lookup screen closes, and
 * the save hooks write to the offline store and then close the screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Events;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Hints;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	public class WorkOrderDowntimeDetailViewModel : MxpViewModel<WorkOrderDowntime>, IWorkOrderDowntimeDetailViewModel
	{
		#region Private Fields

		private bool _canEditDowntime;
		private DowntimeDetailsContextMenu _contextMenu;
		private bool _hasErrors;
		private readonly IOfflineStore _offlineStore;
		private MvxSubscriptionToken _timeLossReasonSelectionSubscriptionToken;
		private int _workOrderId;

		#endregion

		public WorkOrderDowntimeDetailViewModel(IOfflineStore offlineStore)
		{
			_offlineStore = offlineStore;

			// Lookup and save are gated on CanEditDowntime, which stays false until StartAsync has
			// fetched the work order.
			LookupTimeLossReasonCommand = new MvxCommand(LookupTimeLossReason, () => CanEditDowntime);
			ShowErrorsCommand = new MvxAsyncCommand(ShowErrors);

			// The bool argument of this command is ignored; DiscardDowntimeChangesAsync passes
			// IsBusyInsertingNewDowntime to the base discard instead.
			DiscardChangesCommand = new MvxAsyncCommand<bool>(DiscardDowntimeChangesAsync);
			SaveDowntimeCommand = new MvxAsyncCommand(SaveChangesAsync, () => CanEditDowntime);
			DeleteDowntimeCommand = new MvxAsyncCommand(DeleteChangesAsync);
		}

		public bool HasErrors
		{
			get => _hasErrors;
			set => SetProperty(ref _hasErrors, value);
		}

		public IMvxAsyncCommand ShowErrorsCommand { get; set; }

		public override void Initialise(IMxpBundle parameters)
		{
			base.Initialise(parameters);

			// A null downtime tells StartAsync to create a new entry; a missing work order id
			// reads as 0.
			Model = parameters.Read<WorkOrderDowntime>("WorkOrderDowntime", null);
			_workOrderId = parameters.Read<int>("WorkOrderId", 0);
			if (Model != null)
				HasErrors = Model.ErrorCount > 0;
		}

		public override void LoadState(IMxpBundle state)
		{
			base.LoadState(state);

			// Only the work order id is persisted by this class's SaveState and LoadState pair.
			_workOrderId = state.Read<int>("WorkOrderId", 0);
		}

		public override void SaveState(IMxpBundle state)
		{
			base.SaveState(state);

			state.Write("WorkOrderId", _workOrderId);
		}

		public override async Task StartAsync()
		{
			// Edit rights come from the parent work order's CanEditFeedback, not from the downtime
			// itself.
			CanEditDowntime = (await _offlineStore.WorkOrders.FetchWorkOrderAsync(_workOrderId, true)).CanEditFeedback();

			// Reset first so an existing entry is not treated as new; only the creation branch
			// below sets it to true.
			IsBusyInsertingNewDowntime = false;

			if (Model == null)
			{
				Model = new WorkOrderDowntime
				{
					DownFrom = SystemTime.UtcNow(),
					DownTo = SystemTime.UtcNow(),
					ParentId = _workOrderId,
					UserProfileConnectionId = CurrentUserProfileConnectionId,
				};
				// A fresh entry counts as changed at once, so the edit actions show, and a discard
				// passes true to the base discard.
				HasChanges = true;
				IsBusyInsertingNewDowntime = true;
			}
		}

		public DowntimeDetailsContextMenu ContextMenu
		{
			get => _contextMenu;
			set
			{
				// The hint is sent only when the menu value actually differs, since SetProperty
				// returns false for an equal value.
				if (SetProperty(ref _contextMenu, value))
					ChangePresentation(new DowntimeDetailsContextMenuHint(this, _contextMenu));
			}
		}

		public IMvxAsyncCommand DeleteDowntimeCommand { get; }
		public IMvxAsyncCommand<bool> DiscardChangesCommand { get; }
		public IMvxAsyncCommand SaveDowntimeCommand { get; }

		public bool CanEditDowntime
		{
			get => _canEditDowntime;
			private set => SetProperty(ref _canEditDowntime, value);
		}

		public bool IsBusyInsertingNewDowntime { get; set; }
		public IMvxCommand LookupTimeLossReasonCommand { get; }

		public WorkOrderDowntime WorkOrderDowntime
		{
			get => Model;
			set => Model = value;
		}

		/// <summary>
		/// Id of the active user profile connection in app state, used only to stamp a newly
		/// created entry.
		/// </summary>
		private int CurrentUserProfileConnectionId => Mxp.App.State().ActiveUserProfileConnection.Id.Value;

		protected override Task<Notification> OnAfterSaveChangesAsync()
		{
			// Closes the screen after the save step; OnClose below makes this a go-back
			// navigation.
			Close();

			return Task.FromResult(Notification.Success());
		}

		protected override NavigationRequest OnClose()
		{
			return new GoBackNavigationRequest("ViewWorkOrderDowntime");
		}

		protected override void OnHasChangesChanged()
		{
			UpdateMenuState();
		}

		protected override void OnModelChanged()
		{
			UpdateMenuState();
		}

		protected override void OnModelPropertyChanged(string propertyName)
		{
			base.OnModelPropertyChanged(propertyName);

			// When the work order can't be edited, model changes are kept from marking the view
			// model dirty, so the edit menu stays hidden.
			if (!CanEditDowntime)
				HasChanges = false;

			UpdateMenuState();
		}

		protected override async Task<Notification> OnSaveChangesAsync()
		{
			var results = Notification.Success();

			// Messages returned by the offline store are merged into an initially successful
			// notification, so the outcome depends on what the store reports.
			results.AddRange(await _offlineStore.WorkOrderDowntimes.SaveOfflineWorkOrderDowntimeAsync(Model));

			return results;
		}

		protected override void OnSubscribeEvents()
		{
			base.OnSubscribeEvents();

			// The token is kept so OnUnsubscribeEvents can release this exact subscription; the
			// handler runs on the main thread, where it updates the bound model.
			_timeLossReasonSelectionSubscriptionToken = Mxp.Messenger.SubscribeOnMainThread<TimeLossReasonLookupCompletedEvent>(OnTimeLossReasonSelected);
		}

		protected override void OnUnsubscribeEvents()
		{
			base.OnUnsubscribeEvents();

			Mxp.Messenger.Unsubscribe<TimeLossReasonLookupCompletedEvent>(_timeLossReasonSelectionSubscriptionToken);
		}

		private void AssignSelectedTimeLossReason(LookupTimeLossReason timeLossReason)
		{
			// The local reason id is cleared while the server id, code and description come from
			// the lookup, so the entry carries the reason by its server id.
			Model.TimeLossReasonId = null;
			Model.TimeLossReasonServerId = timeLossReason.ServerId;
			Model.TimeLossReasonCode = timeLossReason.Code;
			Model.TimeLossReasonDescription = timeLossReason.Description;
		}

		private async Task DeleteChangesAsync()
		{
			// Nothing is deleted unless the user answers Yes; a failed delete leaves the screen
			// open and shows the store's messages, one per line.
			var buttonResult = await ShowConfirmationAsync(AppResources.ConfirmationDeleteDowntime, null, ConfirmationButton.YesNo);

			if (buttonResult == ConfirmationButtonResult.Yes)
			{
				var results = await _offlineStore.WorkOrderDowntimes.DeleteWorkOrderDowntimeAsync(Model);

				if (results.IsValid())
					Close();
				else
					await ShowAlertAsync(results.ToStringWithLineFeeds(), AlertSeverity.Error);
			}
		}

		private async Task DiscardDowntimeChangesAsync(bool arg)
		{
			UpdateMenuState();

			// True for an entry created in StartAsync and not yet saved, false for one passed in
			// through Initialise.
			await DiscardChangesAsync(IsBusyInsertingNewDowntime);
		}

		private void LookupTimeLossReason()
		{
			Mxp.App.NavigationService().ShowTimeLossReasonLookup();
		}

		private void OnTimeLossReasonSelected(TimeLossReasonLookupCompletedEvent @event)
		{
			// A lookup closed without a choice keeps the current reason and only shows a toast,
			// which is not awaited.
			if (@event.Args.Item != null)
				AssignSelectedTimeLossReason(@event.Args.Item);
			else
				ShowToastAsync(AppResources.MessageNoTimeLossReasonSelected);
		}

		private Task ShowErrors()
		{
			Mxp.App.NavigationService().ShowDowntimeErrors(Model);
			// A completed task lets the synchronous navigation call fit MvxAsyncCommand.
			return Task.FromResult<object>(null);
		}

		private void UpdateMenuState()
		{
			// The edit actions are shown exactly while there are unsaved changes.
			if (HasChanges)
				ContextMenu = DowntimeDetailsContextMenu.ShowDowntimeDetailsEditActions;
			else
				ContextMenu = DowntimeDetailsContextMenu.HideContextMenu;
		}
	}
}
