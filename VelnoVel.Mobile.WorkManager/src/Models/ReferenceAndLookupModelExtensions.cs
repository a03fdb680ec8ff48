/*
 * Extension helpers that link lookup models, reference models and the download records that carry
 * reference data inline. IsDifferent and Merge compare and copy Code and Description from a lookup
 * into a reference model, and SetUserProfileConnectionId stamps a whole lookup list with its
 * connection. The As methods each build a new reference model from fields on a work order, labour,
 * spare or downtime record. They return null when that record has no server id for the reference.
 * AsReferenceModel picks one of them at run time through ReferenceModelMap.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.WorkManager.Models
{
	public static class ReferenceAndLookupModelExtensions
	{
		/// <summary>
		/// Uses C# string inequality, which is ordinal and case-sensitive, so Code "ab" against
		/// "AB" counts as different, as does null against an empty string. ServerId and Id are not
		/// compared.
		/// </summary>
		public static bool IsDifferent(this IReferenceModel referenceModel, ILookupModel compareWith) => (referenceModel.Code != compareWith.Code) || (referenceModel.Description !=
			compareWith.Description);

		/// <summary>
		/// Copies only Code and Description, and leaves ServerId, Id and UserProfileConnectionId on
		/// the reference model as they were. After Merge, IsDifferent against the same source
		/// returns false.
		/// </summary>
		public static void Merge(this IReferenceModel referenceModel, ILookupModel mergeFrom)
		{
			referenceModel.Code = mergeFrom.Code;
			referenceModel.Description = mergeFrom.Description;
		}

		/// <summary>
		/// Set UserProfileConnectionId on each ILookupModel derived model with the Id of the parent UserProfileConnection
		/// </summary>
		public static void SetUserProfileConnectionId<T>(this List<T> lookupModels, int? userProfileConnectionId) where T : class, ILookupModel, new()
		{
			// An empty list does nothing, and passing null clears the id on every item.
			foreach (var lookupModel in lookupModels)
			{
				lookupModel.UserProfileConnectionId = userProfileConnectionId;
			}
		}

		/// <summary>
		/// Returns null when FailureServerId is unset, even if the code or description fields hold
		/// text. Otherwise, with FailureServerId 42 for example, it gives a Failure with ServerId
		/// 42 and the work order's failure code, description and UserProfileConnectionId.
		/// </summary>
		public static Failure AsFailure(this WorkOrder workOrder)
		{
			if (!workOrder.FailureServerId.HasValue) return null;

			return new Failure
			{
				ServerId = workOrder.FailureServerId.Value,
				Code = workOrder.FailureCode,
				Description = workOrder.FailureDescription,
				UserProfileConnectionId = workOrder.UserProfileConnectionId
			};
		}

		public static Component AsComponent(this WorkOrder workOrder)
		{
			if (!workOrder.FailedComponentServerId.HasValue) return null;

			return new Component
			{
				ServerId = workOrder.FailedComponentServerId.Value,
				Code = workOrder.FailedComponentCode,
				Description = workOrder.FailedComponentDescription,
				UserProfileConnectionId = workOrder.UserProfileConnectionId
			};
		}

		public static FailureType AsFailureType(this WorkOrder workOrder)
		{
			if (!workOrder.FailureTypeServerId.HasValue) return null;

			return new FailureType
			{
				ServerId = workOrder.FailureTypeServerId.Value,
				Code = workOrder.FailureTypeCode,
				Description = workOrder.FailureTypeDescription,
				UserProfileConnectionId = workOrder.UserProfileConnectionId
			};
		}

		/// <summary>
		/// Besides Code and Description, copies the staff first and last names from the work order.
		/// </summary>
		public static StaffMember AsStaffMember(this WorkOrder workOrder)
		{
			if (!workOrder.ServerStaffId.HasValue) return null;

			return new StaffMember
			{
				ServerId = workOrder.ServerStaffId.Value,
				Code = workOrder.StaffCode,
				Description = workOrder.StaffDescription,
				UserProfileConnectionId = workOrder.UserProfileConnectionId,
				FirstName = workOrder.StaffFirstName,
				LastName = workOrder.StaffLastName
			};
		}

		/// <summary>
		/// A labour record carries no staff code or description, so the StaffMember built here has
		/// only ServerId, UserProfileConnectionId and the names.
		/// </summary>
		public static StaffMember AsStaffMember(this WorkTaskLabour labourRecord)
		{
			if (!labourRecord.ServerStaffMemberId.HasValue) return null;

			return new StaffMember
			{
				ServerId = labourRecord.ServerStaffMemberId.Value,
				UserProfileConnectionId = labourRecord.UserProfileConnectionId,
				FirstName = labourRecord.StaffMemberFirstName,
				LastName = labourRecord.StaffMemberLastName
			};
		}

		/// <summary>
		/// Warehouse, supplier and unit come from separate server id fields on the spare, so one
		/// spare can yield any mix of the three or none.
		/// </summary>
		public static Warehouse AsWarehouse(this WorkTaskSpare spare)
		{
			if (!spare.WarehouseServerId.HasValue) return null;

			return new Warehouse
			{
				ServerId = spare.WarehouseServerId.Value,
				UserProfileConnectionId = spare.UserProfileConnectionId,
				Code = spare.WarehouseCode,
				Description = spare.WarehouseDescription
			};
		}

		public static Supplier AsSupplier(this WorkTaskSpare spare)
		{
			if (!spare.SupplierServerId.HasValue) return null;

			return new Supplier
			{
				ServerId = spare.SupplierServerId.Value,
				UserProfileConnectionId = spare.UserProfileConnectionId,
				Code = spare.SupplierCode,
				Description = spare.SupplierDescription
			};
		}

		public static UnitOfMeasurement AsUnitOfMeasurement(this WorkTaskSpare spare)
		{
			if (!spare.UnitServerId.HasValue) return null;

			return new UnitOfMeasurement
			{
				ServerId = spare.UnitServerId.Value,
				UserProfileConnectionId = spare.UserProfileConnectionId,
				Code = spare.UnitCode,
				Description = spare.UnitDescription
			};
		}

		public static TimeLossReason AsTimeLossReason(this WorkOrderDowntime downtime)
		{
			if (!downtime.TimeLossReasonServerId.HasValue) return null;

			return new TimeLossReason
			{
				ServerId = downtime.TimeLossReasonServerId.Value,
				UserProfileConnectionId = downtime.UserProfileConnectionId,
				Code = downtime.TimeLossReasonCode,
				Description = downtime.TimeLossReasonDescription
			};
		}

		/// <summary>
		/// Fetches the delegate for the THeader and TReference pair from ReferenceModelMap and runs
		/// it on header. The header's runtime type must match THeader, because the delegate casts
		/// to it, and a null from the delegate stays null through the cast.
		/// </summary>
		public static TReference AsReferenceModel<THeader, TReference>(this IDownloadModel header) where THeader : IDownloadModel
			where TReference : class, IReferenceModel, new()
		{
			return (TReference)ReferenceModelMap.AsReferenceModel<THeader, TReference>().Invoke(header);
		}

		public static RepairType AsRepairType(this WorkOrder workOrder)
		{
			if (!workOrder.RepairTypeServerId.HasValue) return null;

			return new RepairType
			{
				ServerId = workOrder.RepairTypeServerId.Value,
				Code = workOrder.RepairTypeCode,
				Description = workOrder.RepairTypeDescription,
				UserProfileConnectionId = workOrder.UserProfileConnectionId
			};
		}

		public static TypeOfWork AsTypeOfWork(this WorkOrder workOrder)
		{
			if (!workOrder.TypeOfWorkServerId.HasValue) return null;

			return new TypeOfWork
			{
				ServerId = workOrder.TypeOfWorkServerId.Value,
				Code = workOrder.TypeOfWorkCode,
				Description = workOrder.TypeOfWorkDescription,
				UserProfileConnectionId = workOrder.UserProfileConnectionId
			};
		}

		public static RootCause AsRootCause(this WorkOrder workOrder)
		{
			if (!workOrder.RootCauseServerId.HasValue) return null;

			return new RootCause
			{
				ServerId = workOrder.RootCauseServerId.Value,
				Code = workOrder.RootCauseCode,
				Description = workOrder.RootCauseDescription,
				UserProfileConnectionId = workOrder.UserProfileConnectionId
			};
		}
	}
}
