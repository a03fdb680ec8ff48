using System.Windows.Input;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Lookups;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	/// <summary>
	/// The <see cref="ListLookupItemViewModel" /> that holds <see name="LookupWarehouse" />
	/// </summary>
	public class WarehousesItemViewModel : ListLookupItemViewModel
	{
		#region Fields

		/// <summary>
		/// The <see cref="ClearLookupResultCommand" />
		/// </summary>
		private ICommand _clearLookupResultCommand;

		/// <summary>
		/// The <see cref="GroupTitle" />
		/// </summary>
		private string _groupTitle;

		/// <summary>
		/// The <see cref="Warehouse" />
		/// </summary>
		private LookupWarehouse _warehouse;

		#endregion Fields

		#region Instance constructors

		/// <summary>
		/// Initialises a new instance of the <see cref="WarehousesItemViewModel" /> class.
		/// </summary>
		/// <param name="warehouse">The <see name="LookupWarehouse" />.</param>
		public WarehousesItemViewModel(LookupWarehouse warehouse) : base(ListLookupItemTemplateKey.Warehouse)
		{
			// An item holds either a warehouse or a group title. The template key chosen in each
			// constructor tells the list which kind it is.
			Check.ArgumentNotNull(warehouse, nameof(warehouse));

			_warehouse = warehouse;
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="WarehousesItemViewModel" /> class.
		/// </summary>
		/// <param name="groupTitle">The group title.</param>
		public WarehousesItemViewModel(string groupTitle) : base(ListLookupItemTemplateKey.WarehouseGroup)
		{
			// A group heading item has no warehouse, so Warehouse stays null for it. Code reading
			// items should check the template key first.
			Check.ArgumentNotNull(groupTitle, nameof(groupTitle));

			GroupTitle = groupTitle;
		}

		#endregion

		#region Instance properties

		/// <summary>
		/// Gets and sets <see cref="ClearLookupResultCommand"/>.
		/// </summary>
		public ICommand ClearLookupResultCommand
		{
			get => _clearLookupResultCommand;

			// The command is not set by either constructor. It stays null until a caller assigns
			// one.
			set => SetProperty(ref _clearLookupResultCommand, value);
		}

		/// <summary>
		/// Gets and sets <see cref="GroupTitle"/>.
		/// </summary>
		public string GroupTitle
		{
			get => _groupTitle;

			set => SetProperty(ref _groupTitle, value);
		}

		/// <summary>
		/// Gets and sets <see cref="Warehouse"/>.
		/// </summary>
		public LookupWarehouse Warehouse
		{
			get => _warehouse;

			set => SetProperty(ref _warehouse, value);
		}

		#endregion Instance properties
	}
}
