/*
 * Generic lookup result holding a list of item view models of type T, which must derive from
 * ItemViewModelBase.
 */
namespace VelnoVel.Mobile.WorkManager.Commands
{
    using System.Collections.Generic;
    using ViewModels;

    public class ListLookupCommandResult<T> : ApplicationCommandResult
        where T : ItemViewModelBase
    {
        public ListLookupCommandResult(List<T> items)
        {
            Items = items;
        }

        public List<T> Items { get; }
    }
}
