/*
 * Generic list lookup contract whose item and context type parameters are constrained to
 * ListLookupItemViewModel and ListLookupContext. The same types are passed to its LookupHandler,
 * so the list and the handler agree on types. Search works through SearchPhrase, SearchOpen and an
 * async SubmitSearchCommand, with a read-only SearchBusy flag and ExitSearchMode.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IListLookupViewModel<TItemViewModel, TLookupContext>
        where TItemViewModel : ListLookupItemViewModel
        where TLookupContext : ListLookupContext
    {
        ListLookupContextMenu ContextMenu { get; set; }
        IMvxCommand FilterCommand { get; }
        ObservableCollection<TItemViewModel> Items { get; }
        TLookupContext LookupContext { get; }
        IListLookupHandler<TItemViewModel, TLookupContext> LookupHandler { get; }
        bool SearchBusy { get; }
        bool SearchOpen { get; set; }
        string SearchPhrase { get; set; }
        IMvxCommand<TItemViewModel> SelectCommand { get; }
        IMvxAsyncCommand SubmitSearchCommand { get; }
        void ExitSearchMode();
    }
}
