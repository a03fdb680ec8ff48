/*
 * Represents one row of the stock item lookup list, either a stock item or a group heading, with
 * the template key chosen by the constructor used.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Core;
    using VelnoVel.Core;
    using System.Windows.Input;
    using Lookups;
    using Models;

    public class StockItemItemViewModel : ListLookupItemViewModel
    {
        #region  Fields

        private ICommand _clearLookupResultCommand;
        private string _groupTitle;
        private StockItem _stockItem;

        #endregion

        #region  Constructors

      public  StockItemItemViewModel(StockItem stockItem)
            : base(ListLookupItemTemplateKey.StockItem)
        {
            Check.ArgumentNotNull(stockItem, "StockItem");

            // The field is set directly, so no change notification fires here, unlike the heading
            // constructor, which goes through GroupTitle.
            _stockItem = stockItem;
        }

        public StockItemItemViewModel(string groupTitle)
            : base(ListLookupItemTemplateKey.StockItemGroup)
        {
            Check.ArgumentNotNull(groupTitle, "groupTitle");

            GroupTitle = groupTitle;
        }

        #endregion

        #region Properties

        /// <summary>
        /// No constructor sets this command, so it stays null until whoever builds the row assigns
        /// it.
        /// </summary>
        public ICommand ClearLookupResultCommand
        {
            get { return _clearLookupResultCommand; }
            set { this.SetProperty(ref _clearLookupResultCommand, value); }
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { SetProperty(ref _groupTitle, value); }
        }
        
        public StockItem StockItem
        {
            get { return _stockItem; }
            set { SetProperty(ref _stockItem, value); }
        }

        #endregion
    }
}
