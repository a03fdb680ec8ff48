/*
 * Static tables that route a download record type and a reference model type to the matching As
 * extension method, and map each reference model type to its database table name. AsReferenceModel
 * walks the two-level map and GetDatabaseTableName reads the flat one, and both go through
 * Check.Assert when a type is missing.
 */
using System;
using System.Collections.Generic;
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public static class ReferenceModelMap
	{
		/// <summary>
		/// Each delegate casts its IDownloadModel argument to the header type it is filed under, so
		/// it must only receive that type.
		/// </summary>
		private static readonly Dictionary<Type, Func<IDownloadModel, IReferenceModel>> _labourAsReferenceModelMap =
			new Dictionary<Type, Func<IDownloadModel, IReferenceModel>> { { typeof(StaffMember), w => ((WorkTaskLabour)w).AsStaffMember() }, };

		private static readonly Dictionary<Type, Func<IDownloadModel, IReferenceModel>> _workOrderAsReferenceModelMap = new Dictionary<Type, Func<IDownloadModel, IReferenceModel>>
		{
			{ typeof(StaffMember), w => ((WorkOrder)w).AsStaffMember() },
			{ typeof(Component), w => ((WorkOrder)w).AsComponent() },
			{ typeof(FailureType), w => ((WorkOrder)w).AsFailureType() },
			{ typeof(Failure), w => ((WorkOrder)w).AsFailure() },
			{ typeof(RootCause), w => ((WorkOrder)w).AsRootCause() },
			{ typeof(RepairType), w => ((WorkOrder)w).AsRepairType() },
			{ typeof(TypeOfWork), w => ((WorkOrder)w).AsTypeOfWork() }
		};

		private static readonly Dictionary<Type, Func<IDownloadModel, IReferenceModel>> _spareAsReferenceModelMap = new Dictionary<Type, Func<IDownloadModel, IReferenceModel>>
		{
			{ typeof(Warehouse), w => ((WorkTaskSpare)w).AsWarehouse() },
			{ typeof(Supplier), w => ((WorkTaskSpare)w).AsSupplier() },
			{ typeof(UnitOfMeasurement), w => ((WorkTaskSpare)w).AsUnitOfMeasurement() }
		};

		private static readonly Dictionary<Type, Func<IDownloadModel, IReferenceModel>> _downtimeAsReferenceModelMap =
			new Dictionary<Type, Func<IDownloadModel, IReferenceModel>> { { typeof(TimeLossReason), w => ((WorkOrderDowntime)w).AsTimeLossReason() } };

		/// <summary>
		/// Static field initializers run in textual order, so the four inner maps must stay
		/// declared above this one. If they were moved below, they would still be null when this
		/// dictionary is built.
		/// </summary>
		private static readonly Dictionary<Type, Dictionary<Type, Func<IDownloadModel, IReferenceModel>>> _headerAsReferenceModelMap = new Dictionary<Type, Dictionary<Type,
			Func<IDownloadModel, IReferenceModel>>>
		{
			{ typeof(WorkOrder), _workOrderAsReferenceModelMap },
			{ typeof(WorkTaskLabour), _labourAsReferenceModelMap },
			{ typeof(WorkTaskSpare), _spareAsReferenceModelMap },
			{ typeof(WorkOrderDowntime), _downtimeAsReferenceModelMap }
		};

		/// <summary>
		/// Covers all eleven reference types reachable from the header maps. A table name is not
		/// always the class name plus s, since UnitOfMeasurement maps to Units.
		/// </summary>
		private static readonly Dictionary<Type, string> _tableNameMap = new Dictionary<Type, string>
		{
			{ typeof(StaffMember), "StaffMembers" },
			{ typeof(Component), "Components" },
			{ typeof(FailureType), "FailureTypes" },
			{ typeof(Failure), "Failures" },
			{ typeof(RootCause), "RootCauses" },
			{ typeof(RepairType), "RepairTypes" },
			{ typeof(Warehouse), "Warehouses" },
			{ typeof(Supplier), "Suppliers" },
			{ typeof(UnitOfMeasurement), "Units" },
			{ typeof(TypeOfWork), "TypesOfWork" },
			{ typeof(TimeLossReason), "TimeLossReasons" }
		};

		/// <summary>
		/// For example, &lt;WorkOrder, Failure&gt; returns the AsFailure delegate.
		/// &lt;WorkTaskLabour, Failure&gt; passes the first check and fails the second, because the
		/// labour map holds only StaffMember.
		/// </summary>
		public static Func<IDownloadModel, IReferenceModel> AsReferenceModel<THeader, TReference>() where THeader : IDownloadModel
			where TReference : IReferenceModel
		{
			var hType = typeof(THeader);
			var refType = typeof(TReference);

			Check.Assert(_headerAsReferenceModelMap.TryGetValue(hType, out var toRefTypeMap), () => "Type " + hType.Name + " is not supported");

			Check.Assert(toRefTypeMap.TryGetValue(refType, out var fn), () => "Type " + refType.Name + " is not supported");

			return fn;
		}

		public static string GetDatabaseTableName<T>() where T : IReferenceModel
		{
			var modelType = typeof(T);

			Check.Assert(_tableNameMap.TryGetValue(modelType, out var tableName), () => "Type " + modelType.Name + " is not supported");

			return tableName;
		}
	}
}
