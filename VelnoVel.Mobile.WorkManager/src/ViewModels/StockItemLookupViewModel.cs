/*
 * Specialises the generic list lookup for stock item rows and context, passing the stock item
 * handler to the base.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Lookups;

    public class StockItemLookupViewModel : ListLookupViewModel<StockItemItemViewModel, StockItemLookupContext>
    {
        #region  Constructors

        public StockItemLookupViewModel(IStockItemListLookupHandler lookupHandler)
            : base(lookupHandler)
        {
        }

        #endregion
    }
}
