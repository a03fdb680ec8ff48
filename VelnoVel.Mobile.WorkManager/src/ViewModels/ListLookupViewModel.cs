/*
 * Shows a searchable list of lookup items, lets the user filter it and reports the chosen item
 * back through an injected lookup handler. Initialise reads the lookup context from the navigation
 * parameters and asks the handler for a starting search phrase. LoadState and SaveState carry the
 * context, the phrase and the search-open flag across recreation. StartAsync fetches the data
 * once. After that, submitting a search either fetches again or filters the cached results, and
 * FilterCommand always filters the cached results. Before each fetch or filter, a new
 * WorkManagerOperation is attached to the context and the handler customises the context with the
 * phrase.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using MvvmCross.Commands;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Hints;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Resources;

#endregion

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public abstract class ListLookupViewModel<TItemViewModel, TLookupContext> : MxpViewModel, IListLookupViewModel<TItemViewModel, TLookupContext>
        where TItemViewModel : ListLookupItemViewModel
        where TLookupContext : ListLookupContext
    {
        #region Fields

        private ListLookupContextMenu _contextMenu;
        /// <summary>
        /// Unfiltered items from the last successful fetch. While this is null, Filter does
        /// nothing.
        /// </summary>
        private List<TItemViewModel> _data;
        private ObservableCollection<TItemViewModel> _items;
        private TLookupContext _lookupContext;
        private IListLookupHandler<TItemViewModel, TLookupContext> _lookupHandler;
        private bool _searchBusy;
        private bool _searchOpen;
        private string _searchPhrase;
        private TItemViewModel _selectedItemViewModel;

        #endregion

        #region Construction

        protected ListLookupViewModel(IListLookupHandler<TItemViewModel, TLookupContext> lookupHandler)
        {
            Items = new ObservableCollection<TItemViewModel>();
            // Submitting fetches or filters depending on the context's SearchOnlineOnly flag.
            SubmitSearchCommand = new MvxAsyncCommand(async () => await SubmitSearchAsync());
            SelectCommand = new MvxCommand<TItemViewModel>(SelectItem);
            // SearchPhrase is read when the command runs, not when the command is built.
            FilterCommand = new MvxCommand(() => Filter(SearchPhrase));
            LookupHandler = lookupHandler;
        }

        #endregion

        #region Properties

        public ListLookupContextMenu ContextMenu
        {
            get { return _contextMenu; }
            set
            {
                // SetProperty returns true only when the value changed, so the presentation hint
                // is sent once per real change.
                if (SetProperty(ref _contextMenu, value))
                {
                    ChangePresentation(new ListLookupContextMenuHint(this, _contextMenu));
                }
            }
        }
        public IMvxCommand FilterCommand { get; }
        public ObservableCollection<TItemViewModel> Items
        {
            get { return _items; }
            private set { SetProperty(ref _items, value); }
        }
        public TLookupContext LookupContext
        {
            get { return _lookupContext; }
            private set { SetProperty(ref _lookupContext, value); }
        }

        public IListLookupHandler<TItemViewModel, TLookupContext> LookupHandler
        {
            get { return _lookupHandler; }
            set { SetProperty(ref _lookupHandler, value); }
        }

        public bool SearchBusy
        {
            get { return _searchBusy; }
            private set { SetProperty(ref _searchBusy, value); }
        }

        public bool SearchOpen
        {
            get { return _searchOpen; }
            set { SetProperty(ref _searchOpen, value); }
        }

        public string SearchPhrase
        {
            get { return _searchPhrase; }
            set { SetProperty(ref _searchPhrase, value); }
        }
        public IMvxCommand<TItemViewModel> SelectCommand { get; }

        public IMvxAsyncCommand SubmitSearchCommand { get; }

        /// <summary>
        /// The default does nothing; derived view models may override it.
        /// </summary>
        public virtual void ExitSearchMode()
        {
        }

        public TItemViewModel SelectedItemViewModel
        {
            get { return _selectedItemViewModel; }
            set { SetProperty(ref _selectedItemViewModel, value); }
        }

        #endregion

        #region Methods

        public override void Initialise(IMxpBundle parameters)
        {
            base.Initialise(parameters);

            // This key must match the one used by SaveState and LoadState.
            LookupContext = parameters.Read<TLookupContext>("ListLookupContext");
            SearchPhrase = LookupHandler.ExtractSearchPhrase(LookupContext);
            // The search panel starts open only when the handler returned a non-empty phrase.
            SearchOpen = !string.IsNullOrEmpty(SearchPhrase);
        }

        public override void LoadState(IMxpBundle state)
        {
            base.LoadState(state);

            LookupContext = state.Read<TLookupContext>("ListLookupContext");
            SearchPhrase = state.Read<string>("SearchPhrase");
            SearchOpen = state.Read<bool>("SearchOpen");
            // No fetch survives recreation, so the busy flag starts cleared on a recreated screen.
            SearchBusy = false;
            // The context menu is derived from the restored phrase. A phrase of "pump" gives
            // Search; null or "" gives None.
            ContextMenu = string.IsNullOrEmpty(SearchPhrase) ? ListLookupContextMenu.None : ListLookupContextMenu.Search;
        }

        public override void SaveState(IMxpBundle state)
        {
            base.SaveState(state);

            state.Write("ListLookupContext", LookupContext);
            state.Write("SearchPhrase", SearchPhrase);
            state.Write("SearchOpen", SearchOpen);
            state.Write("OnlineSearchBusy", SearchBusy);
        }

        public override async Task StartAsync()
        {
            // The first fetch uses whatever phrase Initialise or LoadState set.
            await FetchLookupData();
        }

        protected override NavigationRequest OnClose()
        {
            // Closing goes back to the screen named by the context's NavigationKey.
            return new GoBackNavigationRequest(LookupContext.NavigationKey);
        }

        private async Task FetchLookupData()
        {
            // This stops fetches from overlapping. A request made while one is still awaiting
            // shows a busy toast instead.
            if (!SearchBusy)
            {
                SearchBusy = true;
                try
                {

                // The phrase is captured once, so the customisation and the no-results toast use
                // the same text even if SearchPhrase changes during the awaits.
                var searchPhrase = SearchPhrase;

                var connection = Mxp.App.State().ActiveUserProfileConnection;
                var operation = new WorkManagerOperation(connection.ToWorkManagerContext());
                LookupContext.Operation = operation;
                LookupHandler.CustomizeLookupContext(LookupContext, searchPhrase);

                Notification results = new Notification();

                var lookupResult = await LookupHandler.LookupCommand.ExecuteAsync(LookupContext);
                results.AddRange(lookupResult.Notification);
                // The operation is saved even when the lookup reported errors, and the
                // notifications from both steps are judged together.
                results.AddRange(await operation.SaveAsync(connection));

                if (results.IsValid())
                {
                    // An empty result with a phrase such as "pump" shows the no-result message
                    // followed by 'pump'. An empty result without a phrase is silent.
                    if (lookupResult.Items.Count == 0 && !string.IsNullOrEmpty(searchPhrase))
                    {
                        ShowToast(AppResources.LookupNoResultMessage + "'" + searchPhrase + "'");
                    }

                    _data = lookupResult.Items;
                    // Items is replaced with the handler's filtered collection rather than changed
                    // in place.
                    Items = LookupHandler.Filter(_data, LookupContext);
                }
                else
                {
                    await ShowAlertAsync(results.ToString(), AlertSeverity.Error);
                }

                // The keyboard is hidden after both the success and the error path.
                ChangePresentation(new HideKeyboardHint(this));
                }
                finally
                {
                    // The flag is cleared even if the lookup or the save throws, so later searches
                    // are not blocked.
                    SearchBusy = false;
                }
            }
            else
            {
                ShowToast(AppResources.LookupSearchBusy);
            }
        }

        private void Filter(string searchPhrase)
        {
            if (_data != null)
            {
                // The context is prepared the same way as in a fetch, but the handler filters the
                // cached _data instead of running the lookup command.
                var operation = new WorkManagerOperation(Mxp.App.State().ActiveUserProfileConnection.ToWorkManagerContext());
                LookupContext.Operation = operation;
                LookupHandler.CustomizeLookupContext(LookupContext, searchPhrase);
                Items = LookupHandler.Filter(_data, LookupContext);
            }
        }

        private void SelectItem(TItemViewModel selectedItemViewModel)
        {
            SelectedItemViewModel = selectedItemViewModel;

            // SelectedItemViewModel is set first, then the handler is notified, then the screen
            // closes.
            LookupHandler.RaiseLookupCompleted(SelectedItemViewModel);

            Close();
        }

        private void ShowToast(string message)
        {
            // The returned task is not awaited, so the caller carries on straight away.
            ShowToastAsync(message);
        }

        private async Task SubmitSearchAsync()
        {
            // Online-only contexts run a new fetch with the phrase. Other contexts filter the
            // cached list.
            if (LookupContext.SearchOnlineOnly)
            {
                await FetchLookupData();
            }
            else
            {
                Filter(SearchPhrase);
            }
        }

        #endregion
    }
}
