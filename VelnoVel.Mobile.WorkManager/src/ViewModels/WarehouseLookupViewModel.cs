using VelnoVel.Mobile.WorkManager.Lookups;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
	/// <summary>
	/// Class that represents a lookup for warehouses.
	/// </summary>
	public class WarehouseLookupViewModel : ListLookupViewModel<WarehousesItemViewModel, WarehouseLookupContext>
	{
		#region Constructors

		/// <summary>
		/// Initialises a new instance of the <see cref="WarehouseLookupViewModel" /> class.
		/// </summary>
		/// <param name="lookupHandler">The <see cref="IWarehouseListLookupHandler" /> to execute the lookup.</param>
		public WarehouseLookupViewModel(IWarehouseListLookupHandler lookupHandler) : base(lookupHandler)
		{
		}

		#endregion Constructors
	}
}
