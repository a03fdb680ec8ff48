using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelnoVel.Mobile.WorkManager.Commands;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Lookups
{
    /// <summary>
    /// Shared behaviour of the list lookup handlers: the search phrase lives in the context's
    /// criteria, items are matched on code or description (as the server searches them), and a
    /// picked item is announced through the messenger by the concrete handler.
    /// </summary>
    public abstract class ListLookupHandler<TItemViewModel, TLookupContext, TCriteria> : IListLookupHandler<TItemViewModel, TLookupContext>
        where TItemViewModel : ListLookupItemViewModel
        where TLookupContext : ListLookupContext<TCriteria>
        where TCriteria : LookupCriteria
    {
        protected ListLookupHandler(IApplicationCommand<TLookupContext, ListLookupCommandResult<TItemViewModel>> lookupCommand)
        {
            LookupCommand = lookupCommand;
        }

        public IApplicationCommand<TLookupContext, ListLookupCommandResult<TItemViewModel>> LookupCommand { get; }

        public void CustomizeLookupContext(TLookupContext context, string searchPhrase)
        {
            context.Criteria.SearchPhrase = searchPhrase;
        }

        public string ExtractSearchPhrase(TLookupContext context)
        {
            return context.Criteria?.SearchPhrase;
        }

        /// <summary>
        /// Keeps the items whose code or description holds the phrase, ignoring case; a group
        /// header is kept only when at least one of its items is.
        /// </summary>
        public ObservableCollection<TItemViewModel> Filter(List<TItemViewModel> items, TLookupContext context)
        {
            var searchPhrase = ExtractSearchPhrase(context);
            var filtered = new ObservableCollection<TItemViewModel>();
            TItemViewModel pendingHeader = null;

            foreach (var item in items)
            {
                var model = LookupModelOf(item);
                if (model == null)
                {
                    pendingHeader = item;
                    continue;
                }

                if (Matches(model, searchPhrase))
                {
                    if (pendingHeader != null)
                    {
                        filtered.Add(pendingHeader);
                        pendingHeader = null;
                    }

                    filtered.Add(item);
                }
            }

            return filtered;
        }

        /// <summary>
        /// A group header carries no model and announces nothing.
        /// </summary>
        public void RaiseLookupCompleted(TItemViewModel selectedItem)
        {
            if (selectedItem != null && LookupModelOf(selectedItem) != null)
            {
                PublishLookupCompleted(selectedItem);
            }
        }

        /// <summary>
        /// The item's model, or null for a group header.
        /// </summary>
        protected abstract ILookupModel LookupModelOf(TItemViewModel item);

        protected abstract void PublishLookupCompleted(TItemViewModel selectedItem);

        private static bool Matches(ILookupModel model, string searchPhrase)
        {
            return string.IsNullOrEmpty(searchPhrase)
                   || (model.Code?.IndexOf(searchPhrase, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
                   || (model.Description?.IndexOf(searchPhrase, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0;
        }
    }
}
