/*
 * A strategy for one kind of lookup: LookupCommand runs the lookup, Filter narrows the items into
 * an ObservableCollection for binding, RaiseLookupCompleted passes on the chosen item, and the
 * last two methods put a search phrase into the context and take it back out.
 */
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    /// <summary>
    /// Item view models must derive from ItemViewModelBase, and lookup contexts must derive from
    /// ListLookupContext.
    /// </summary>
    public interface IListLookupHandler<TItemViewModel, TLookupContext> where TItemViewModel : ItemViewModelBase where TLookupContext : ListLookupContext
    {
        IApplicationCommand<TLookupContext, ListLookupCommandResult<TItemViewModel>> LookupCommand { get; }
        ObservableCollection<TItemViewModel> Filter(List<TItemViewModel> items, TLookupContext context);
        void RaiseLookupCompleted(TItemViewModel selectedItem);
        void CustomizeLookupContext(TLookupContext context, string searchPhrase);
        string ExtractSearchPhrase(TLookupContext context);
    }
}
