using VelnoVel.Core.Validations;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.WorkManager.Validators;
using SQLite;

namespace VelnoVel.Mobile.WorkManager.Models
{
	/// <summary>
	/// A spare of a work order, optionally under one of its tasks. Codes, descriptions and server
	/// ids of the work order, task, warehouse, supplier and unit are not stored in the
	/// WorkTaskSpares table; the select fills them from joins. A new spare starts with nothing
	/// approved or used (0): the validator requires both quantities and the wizards set neither.
	/// </summary>
	public class WorkTaskSpare : Entity, IDownloadModel
	{
		public WorkTaskSpare()
		{
			ValidationMap.Add<WorkTaskSpareValidator>();
		}

		private string _assetTaskCode;
		private string _assetTaskDescription;
		private int _errorCount;
		private int? _id;
		private string _itemCode;
		private string _itemDescription;
		private WorkTaskSpareItemType _itemType;
		private int? _parentId;
		private long? _parentServerId;
		private bool _pendingDeletion;
		private double? _quantityApproved = 0;
		private double? _quantityRequired;
		private double? _quantityUsed = 0;
		private long? _serverId;
		private string _sourceCurrencyCode;
		private long? _sourceCurrencyServerId;
		private string _supplierCode;
		private string _supplierDescription;
		private int? _supplierId;
		private long? _supplierServerId;
		private string _unitCode;
		private string _unitDescription;
		private int? _unitId;
		private decimal? _unitPrice;
		private long? _unitServerId;
		private int _userProfileConnectionId;
		private int _version;
		private string _warehouseCode;
		private string _warehouseDescription;
		private int? _warehouseId;
		private long? _warehouseItemServerId;
		private long? _warehouseServerId;
		private string _workOrderCode;
		private int _workOrderId;
		private long? _workOrderServerId;

		public string AssetTaskCode
		{
			get { return _assetTaskCode; }
			set { SetProperty(ref _assetTaskCode, value); }
		}

		public string AssetTaskDescription
		{
			get { return _assetTaskDescription; }
			set { SetProperty(ref _assetTaskDescription, value); }
		}

		public int ErrorCount
		{
			get { return _errorCount; }
			set { SetProperty(ref _errorCount, value); }
		}

		public int? Id
		{
			get { return _id; }
			set { SetProperty(ref _id, value); }
		}

		public string ItemCode
		{
			get { return _itemCode; }
			set { SetProperty(ref _itemCode, value); }
		}

		public string ItemDescription
		{
			get { return _itemDescription; }
			set { SetProperty(ref _itemDescription, value); }
		}

		public WorkTaskSpareItemType ItemType
		{
			get { return _itemType; }
			set { SetProperty(ref _itemType, value); }
		}

		/// <summary>
		/// The item type as text, for the "WorkTaskSpare_ItemType" template field.
		/// </summary>
		[Ignore]
		public string ItemTypeString => ItemType.ToString();

		/// <summary>
		/// Built like WorkTask.GroupKey from connection, parent task and id, so each spare is its
		/// own group in the errors list.
		/// </summary>
		[Ignore]
		public string Key
		{
			get { return UserProfileConnectionId + "_" + ParentId + "_" + Id; }
		}

		public int? ParentId
		{
			get { return _parentId; }
			set { SetProperty(ref _parentId, value); }
		}

		public long? ParentServerId
		{
			get { return _parentServerId; }
			set { SetProperty(ref _parentServerId, value); }
		}

		public bool PendingDeletion
		{
			get { return _pendingDeletion; }
			set { SetProperty(ref _pendingDeletion, value); }
		}

		public double? QuantityApproved
		{
			get { return _quantityApproved; }
			set { SetProperty(ref _quantityApproved, value); }
		}

		public double? QuantityRequired
		{
			get { return _quantityRequired; }
			set { SetProperty(ref _quantityRequired, value); }
		}

		public double? QuantityUsed
		{
			get { return _quantityUsed; }
			set { SetProperty(ref _quantityUsed, value); }
		}

		public long? ServerId
		{
			get { return _serverId; }
			set { SetProperty(ref _serverId, value); }
		}

		public string SourceCurrencyCode
		{
			get { return _sourceCurrencyCode; }
			set { SetProperty(ref _sourceCurrencyCode, value); }
		}

		public long? SourceCurrencyServerId
		{
			get { return _sourceCurrencyServerId; }
			set { SetProperty(ref _sourceCurrencyServerId, value); }
		}

		public string SupplierCode
		{
			get { return _supplierCode; }
			set { SetProperty(ref _supplierCode, value); }
		}

		public string SupplierDescription
		{
			get { return _supplierDescription; }
			set { SetProperty(ref _supplierDescription, value); }
		}

		public int? SupplierId
		{
			get { return _supplierId; }
			set { SetProperty(ref _supplierId, value); }
		}

		public long? SupplierServerId
		{
			get { return _supplierServerId; }
			set { SetProperty(ref _supplierServerId, value); }
		}

		public string UnitCode
		{
			get { return _unitCode; }
			set { SetProperty(ref _unitCode, value); }
		}

		public string UnitDescription
		{
			get { return _unitDescription; }
			set { SetProperty(ref _unitDescription, value); }
		}

		public int? UnitId
		{
			get { return _unitId; }
			set { SetProperty(ref _unitId, value); }
		}

		public decimal? UnitPrice
		{
			get { return _unitPrice; }
			set { SetProperty(ref _unitPrice, value); }
		}

		public long? UnitServerId
		{
			get { return _unitServerId; }
			set { SetProperty(ref _unitServerId, value); }
		}

		public int UserProfileConnectionId
		{
			get { return _userProfileConnectionId; }
			set { SetProperty(ref _userProfileConnectionId, value); }
		}

		public int Version
		{
			get { return _version; }
			set { SetProperty(ref _version, value); }
		}

		public string WarehouseCode
		{
			get { return _warehouseCode; }
			set { SetProperty(ref _warehouseCode, value); }
		}

		public string WarehouseDescription
		{
			get { return _warehouseDescription; }
			set { SetProperty(ref _warehouseDescription, value); }
		}

		public int? WarehouseId
		{
			get { return _warehouseId; }
			set { SetProperty(ref _warehouseId, value); }
		}

		public long? WarehouseItemServerId
		{
			get { return _warehouseItemServerId; }
			set { SetProperty(ref _warehouseItemServerId, value); }
		}

		public long? WarehouseServerId
		{
			get { return _warehouseServerId; }
			set { SetProperty(ref _warehouseServerId, value); }
		}

		public string WorkOrderCode
		{
			get { return _workOrderCode; }
			set { SetProperty(ref _workOrderCode, value); }
		}

		public int WorkOrderId
		{
			get { return _workOrderId; }
			set { SetProperty(ref _workOrderId, value); }
		}

		public long? WorkOrderServerId
		{
			get { return _workOrderServerId; }
			set { SetProperty(ref _workOrderServerId, value); }
		}

		/// <summary>
		/// Takes the item, stock item id and unit of the chosen stock item; null clears them.
		/// </summary>
		public void Merge(StockItem stockItem)
		{
			ItemCode = stockItem?.Code;
			ItemDescription = stockItem?.Description;
			WarehouseItemServerId = stockItem?.ServerId;
			UnitServerId = stockItem?.UnitServerId;
			UnitCode = stockItem?.UnitCode;
			UnitDescription = stockItem?.UnitDescription;
		}

		/// <summary>
		/// Takes the item, item id and unit of the chosen coded non-stock item; null clears them.
		/// </summary>
		public void Merge(LookupCodedNonStockItem codedNonStockItem)
		{
			ItemCode = codedNonStockItem?.Code;
			ItemDescription = codedNonStockItem?.Description;
			WarehouseItemServerId = codedNonStockItem?.ServerId;
			UnitServerId = codedNonStockItem?.UnitServerId;
			UnitCode = codedNonStockItem?.UnitCode;
			UnitDescription = codedNonStockItem?.UnitDescription;
		}

		/// <summary>
		/// Takes the supplier and its currency, in which the unit price is given; null clears them.
		/// </summary>
		public void Merge(LookupSupplier supplier)
		{
			SupplierServerId = supplier?.ServerId;
			SupplierCode = supplier?.Code;
			SupplierDescription = supplier?.Description;
			SourceCurrencyServerId = supplier?.CurrencyId;
			SourceCurrencyCode = supplier?.CurrencyCode;
		}

		public void Merge(LookupUnitOfMeasurement unit)
		{
			UnitServerId = unit?.ServerId;
			UnitCode = unit?.Code;
			UnitDescription = unit?.Description;
		}

		/// <summary>
		/// The local WarehouseId is not touched; the repository resolves it from WarehouseServerId
		/// when the spare is saved.
		/// </summary>
		public void Merge(LookupWarehouse warehouse)
		{
			WarehouseServerId = warehouse?.ServerId;
			WarehouseCode = warehouse?.Code;
			WarehouseDescription = warehouse?.Description;
		}
	}
}
