/*
 * Binds the coded non-stock item list lookup page to its row type, its context type, and the
 * injected lookup handler.
 */
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;


namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class CodedNonStockItemLookupViewModel : ListLookupViewModel<CodedNonStockItemItemViewModel, CodedNonStockItemLookupContext>
    {
        public CodedNonStockItemLookupViewModel(ICodedNonStockItemListLookupHandler lookupHandler) : base(lookupHandler)
        { }
    }
}
