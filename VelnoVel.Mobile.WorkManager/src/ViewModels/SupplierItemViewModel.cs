/*
 * Represents one row of the supplier lookup list, either a supplier or a group heading, with the
 * template key chosen by the constructor used.
 */
namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    using Core;
    using VelnoVel.Core;
    using Lookups;
    using Models;
    using System.Windows.Input;

    public class SupplierItemViewModel : ListLookupItemViewModel
    {
        #region  Fields

        private ICommand _clearLookupResultCommand;
        private string _groupTitle;
        private LookupSupplier _supplier;

        #endregion

        #region  Constructors

       public  SupplierItemViewModel(LookupSupplier supplier) 
            : base(ListLookupItemTemplateKey.Supplier)
        {
            Check.ArgumentNotNull(supplier, nameof(supplier));

            // The field is set directly, so no change notification fires here, unlike the heading
            // constructor, which goes through GroupTitle.
            _supplier = supplier;
        }

        public SupplierItemViewModel(string groupTitle) 
            : base(ListLookupItemTemplateKey.SupplierGroup)
        {
            Check.ArgumentNotNull(groupTitle, nameof(groupTitle));

            // A heading row leaves Supplier null and an item row leaves GroupTitle null.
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

        public LookupSupplier Supplier
        {
            get { return _supplier; }
            set { SetProperty(ref _supplier, value); }
        }

        #endregion
    }
}
