/*
 * A list row for the coded non-stock item lookup, built either as an item row wrapping one lookup
 * item or as a group header with a title. Each constructor passes its own template key to the
 * base, so the list can pick a layout for the row. Both constructors reject a null argument
 * through Check.ArgumentNotNull. The clear command is left for the owner to assign.
 */
using System.Windows.Input;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;


namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class CodedNonStockItemItemViewModel : ListLookupItemViewModel
    {
        #region Fields

        private ICommand _clearLookupResultCommand;
        private string _groupTitle;
        private LookupCodedNonStockItem _codedNonStockItem;

        #endregion 

        #region Constructors

        /// <summary>
        /// Item row: GroupTitle stays null.
        /// </summary>
        public CodedNonStockItemItemViewModel(LookupCodedNonStockItem codedNonStockItem) : base(ListLookupItemTemplateKey.CodedNonStockItem)
        {
            Check.ArgumentNotNull(codedNonStockItem, nameof(CodedNonStockItem));
            _codedNonStockItem = codedNonStockItem;
        }

        /// <summary>
        /// Group header row: CodedNonStockItem stays null.
        /// </summary>
        public CodedNonStockItemItemViewModel(string groupTitle) : base(ListLookupItemTemplateKey.CodedNonStockItemGroup)
        {
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));
            GroupTitle = groupTitle;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not set by either constructor; the owning list assigns it when a row needs a clear
        /// action.
        /// </summary>
        public ICommand ClearLookupResultCommand
        {
            get => _clearLookupResultCommand;
            set => SetProperty(ref _clearLookupResultCommand, value);
        }

        public string GroupTitle
        {
            get => _groupTitle;
            set => SetProperty(ref _groupTitle, value);
        }

        public LookupCodedNonStockItem CodedNonStockItem
        {
            get => _codedNonStockItem;
            set => SetProperty(ref _codedNonStockItem, value);
        }

        #endregion
    }

}
