/*
 * Shows and edits one work-task spare from the offline store, and works out which fields and
 * actions are open from the feature flag, the system options and the edit permission given at
 * navigation. Initialise or LoadState supply the spare id and the edit flag. StartAsync then loads
 * the system options, then the spare, then recomputes the state rules. Model, property and
 * change-tracking events all lead to UpdateStateRules, which also swaps the context menu and asks
 * the view to refresh its buttons. Saving writes the model as an offline change, and deleting
 * closes the view only when the store reports success.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
  public class SpareDetailViewModel : MxpViewModel<WorkTaskSpare>, ISpareDetailViewModel, IMxpViewModelErrorBar
  {
    private bool _canEditFeedback;
    private SpareDetailsContextMenu _contextMenu;
    private bool _hasErrors;
    private bool _isErrorsFullScreen;
    private readonly IOfflineStore _offlineStore;
    private WorkTaskSpareStateRules _stateRules;
    private SystemOptions _systemOptions;



    public SpareDetailViewModel ( IOfflineStore offlineStore )
    {
      _offlineStore = offlineStore;
      StateRules = new WorkTaskSpareStateRules ();
      ShowErrorsCommand = new MvxAsyncCommand ( ShowErrors );

      DiscardChangesCommand = new MvxAsyncCommand<bool>(DiscardChangesAsync);
      // The guard reads StateRules.EditEnabled each time it is queried, so it follows any rules
      // instance that LoadState swaps in.
      SaveSpareCommand = new MvxAsyncCommand(SaveChangesAsync, () => StateRules.EditEnabled);
      DeleteSpareCommand = new MvxAsyncCommand(DeleteChangesAsync);
    }

    public bool HasErrors
    {
      get { return _hasErrors; }
      set { SetProperty ( ref _hasErrors, value ); }
    }

    public IMvxAsyncCommand ShowErrorsCommand { get; set; }

    public SpareDetailsContextMenu ContextMenu
    {
      get { return _contextMenu; }
      set
      {
        // SetProperty returns true only when the value differs, so the presentation hint is sent
        // only when the menu really changes, not on every UpdateStateRules call.
        if(SetProperty(ref _contextMenu, value))
        {
          ChangePresentation(new SpareDetailsContextMenuHint(this, _contextMenu));
        }
      }
    }
    public IMvxAsyncCommand DeleteSpareCommand { get; }
    public IMvxAsyncCommand<bool> DiscardChangesCommand { get; }
    public IMvxAsyncCommand SaveSpareCommand { get; }
    public WorkTaskSpareStateRules StateRules
    {
      get { return _stateRules; }
      set { SetProperty(ref _stateRules, value); }
    }

    public bool CanEditFeedback
    {
      get { return _canEditFeedback; }
      private set { SetProperty ( ref _canEditFeedback, value ); }
    }

    public bool IsErrorsFullScreen
    {
      get { return _isErrorsFullScreen; }
      set { SetProperty ( ref _isErrorsFullScreen, value ); }
    }

    public int SpareId { get; private set; }

    public SystemOptions SystemOptions
    {
      get { return _systemOptions; }
      private set { SetProperty(ref _systemOptions, value); }
    }
    public System.Windows.Input.ICommand ViewTaskCommand { get; set; }

    private int CurrentUserProfileConnectionId => Mxp.App.State ().ActiveUserProfileConnection.Id.Value;

    public override void Initialise ( IMxpBundle parameters )
    {
      base.Initialise ( parameters );
      // A missing id defaults to 0, and the spare is later fetched with that value.
      SpareId = parameters.Read ( "SpareId", 0 );
      CanEditFeedback = parameters.Read<bool> ( "CanEditFeedback", false );
    }

    public override void LoadState ( IMxpBundle state )
    {
      base.LoadState ( state );
      SpareId = state.Read ( "SpareId", 0 );
      // The saved rules object replaces the one built in the constructor, and it becomes null when
      // nothing was stored.
      StateRules = state.Read<WorkTaskSpareStateRules> ( "StateRules", null );
      CanEditFeedback = state.Read<bool> ( "CanEditFeedback", false );
    }

    public override void SaveState ( IMxpBundle state )
    {
      base.SaveState ( state );
      state.Write ( "SpareId", SpareId );
      state.Write ( "StateRules", StateRules );
      state.Write ( "CanEditFeedback", CanEditFeedback );
    }

    public override async Task StartAsync ()
    {
      // System options are loaded first, so the UpdateStateRules call after the spare fetch can
      // work out quantity visibility with both values in place.
      SystemOptions = await FetchSystemOptions(CurrentUserProfileConnectionId);
      await FetchWorkTaskSpareAsync ();
      UpdateStateRules ();
    }

    protected override Task<Notification> OnAfterSaveChangesAsync ()
    {
      UpdateStateRules ();
      return Task.FromResult ( Notification.Success () );
    }
    protected override NavigationRequest OnClose () { return new GoBackNavigationRequest ( "ViewSpare" ); }

    protected override void OnHasChangesChanged() { UpdateStateRules(); }

    protected override void OnModelChanged() { UpdateStateRules(); }

    protected override void OnModelPropertyChanged ( string propertyName )
    {
      base.OnModelPropertyChanged ( propertyName );
      // A change to the error count clears the change flag, so it does not count as a user edit
      // and the edit context menu stays hidden.
      if ( propertyName == nameof(Model.ErrorCount) ) {
        HasChanges = false;
      }
      UpdateStateRules ();
    }

    protected override async Task<Notification> OnSaveChangesAsync ()
    {
      // The feature check comes first and fails the save; without edit permission the save reports
      // success without writing anything.
      if ( !StateRules.AddAndEditSparesFeatureEnabled ) {
        return Notification.Failure(Resources.AppResources.AlertSpareSaveFeatureNotAvailable);
      }
      if(!StateRules.EditEnabled) {
        return Notification.Success();
      }
      // When neither material manager nor requisitions is used, the approved quantity copies the
      // required one, for example 3 required gives 3 approved, and a null requirement gives 0. The
      // else binds to the inner if, and the whole step is skipped while SystemOptions is null.
      if ( SystemOptions != null && !SystemOptions.UseMaterialManager.Value && !SystemOptions.UseRequisitions.Value )
        if ( Model.QuantityRequired != null )
          Model.QuantityApproved = Model.QuantityRequired.Value;
        else
          Model.QuantityApproved = 0;
      var results = Notification.Success ();
      // The returned notification holds whatever messages the store's save produces, added to an
      // initial success.
      results.AddRange ( await _offlineStore.WorkTaskSpares.SaveWorkTaskSpareOfflineChangeAsync ( Model ) );
      return results;
    }

    protected async Task DeleteChangesAsync()
    {
      // Only Yes goes on to the delete; any other answer leaves the spare untouched.
      var result = await ShowConfirmationAsync(Resources.AppResources.ConfirmationDeleteSpare);

      if(result == ConfirmationButtonResult.Yes) {
        Notification deleteResult = await _offlineStore.WorkTaskSpares.DeleteWorkTaskSpareAsync(Model);

        if(deleteResult.IsValid()) {
          Close();
        }
        else {
          await ShowAlertAsync(deleteResult.ToStringWithLineFeeds(), AlertSeverity.Error);
        }
      }
    }

    private async Task<SystemOptions> FetchSystemOptions(int userProfileConnectionId)
    {
      var fetchResults = new Notification();
      var systemOptions = await _offlineStore.Settings.FetchSystemOptionsAsync(userProfileConnectionId, fetchResults);
      // On failure the error is shown, but the fetched value, possibly null, is still returned;
      // later code checks SystemOptions for null.
      if(!fetchResults.IsValid()) {
        await ShowAlertAsync("SystemOptions fetch error:" + fetchResults, AlertSeverity.Error);
      }
      return systemOptions;
    }
    private async Task FetchWorkTaskSpareAsync ()
    {
      var results = new Notification();
      var spare = await _offlineStore.WorkTaskSpares.FetchWorkTaskSpareByIdAsync(SpareId, results);
      // If the fetch fails, Model is not assigned, and UpdateStateRules stops after setting the
      // feature flag and the menu.
      if ( results.IsValid () ) {
        Model = spare;
        HasErrors = Model.ErrorCount > 0;
      }
      else {
        await ShowAlertAsync ( results.ToString (), AlertSeverity.Error );
      }
    }

    private Task ShowErrors ()
    {
      Mxp.App.NavigationService ().ShowSpareErrors ( Model );
      return Task.FromResult<object>(null);
    }

    private void UpdateStateRules ()
    {
      // The feature flag and the menu are updated before the null-model return, so they follow
      // HasChanges even before a spare is loaded.
      StateRules.AddAndEditSparesFeatureEnabled = Mxp.App.Features.CanAddAndEditSpares();
      ContextMenu = HasChanges ? SpareDetailsContextMenu.ShowSpareDetailsEditActions : SpareDetailsContextMenu.HideContextMenu;

      if (Model == null)
      {
        return;
      }

      // With null options the two quantity flags keep their previous values.
      if(SystemOptions != null) {
        // Example: material manager on and requisitions off, with the feature on, shows both
        // quantities. With requisitions on, both are hidden whatever the material manager setting.
        StateRules.QuantityApprovedVisible = SystemOptions.UseMaterialManager.Value && !SystemOptions.UseRequisitions.Value && StateRules.AddAndEditSparesFeatureEnabled;
        StateRules.QuantityUsedVisible = !SystemOptions.UseRequisitions.Value && StateRules.AddAndEditSparesFeatureEnabled;
      }
      // Stock items have no editable price, so the unit price field is hidden for them.
      StateRules.UnitPriceVisible = Model.ItemType != WorkTaskSpareItemType.StockItem && StateRules.AddAndEditSparesFeatureEnabled;

      // Only stock and coded non-stock items show a warehouse.
      StateRules.WarehouseVisible = (Model.ItemType == WorkTaskSpareItemType.StockItem || Model.ItemType == WorkTaskSpareItemType.CodedNonStockItem) && StateRules.AddAndEditSparesFeatureEnabled;

      // Editing needs both the feature and the permission passed in at navigation or restored from
      // state.
      StateRules.EditEnabled = StateRules.AddAndEditSparesFeatureEnabled && CanEditFeedback;
      // The hint is sent after every rule is set, so the view reads final values.
      ChangePresentation ( new UpdateButtonVisibleStateHint ( this ) );
    }
  }
}
