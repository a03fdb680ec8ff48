/*
 * Maps one work task onto the named fields a PDF template fills. Create builds a list that pairs a
 * delegate reading each work task property with the name "WorkTask_" plus that property's name.
 * The static CreateInstance wraps construction and Create in a single call. The class holds no
 * state, so instances can be reused or discarded freely.
 */
using System.Collections.Generic;
using VelnoVel.Mobile.Plugins.Pdf;

namespace VelnoVel.Mobile.WorkManager.Templates
{
	/// <summary>
	/// Implements ITemplateMappings for WorkTask; with no fields of its own, one instance can map
	/// any number of work tasks, one Create call per task.
	/// </summary>
	public class WorkTaskTemplateMappings : ITemplateMappings<Models.WorkTask>
	{
		/// <summary>
		/// Nothing here dereferences model directly, because every read sits inside a lambda. A
		/// null model therefore surfaces as a NullReferenceException only when a field's delegate
		/// runs, and changes made to the model later show up in any value read afterwards.
		/// </summary>
		public List<ITemplateField> Create(Models.WorkTask model)
		{
			// Fifty entries, ordered by property name except Notes, which comes last after
			// WorkOrderCode. Each generic argument matches the property type, so nullable values
			// such as CompletedOn or the monitoring bounds can be null, while ErrorCount and
			// FollowupTaskCount always give a number. TaskType is passed as the Models.TaskType
			// enum rather than a string, and TaskSchedulingKind and TaskSchedulingMethod stay
			// nullable ints. To expose another property, add an entry with the same type and the
			// "WorkTask_" name.
			var fields = new List<ITemplateField>
							{
								new TemplateField<string>(() => model.AssetPath, "WorkTask_AssetPath"),
								new TemplateField<string>(() => model.AssetSeqNumPath, "WorkTask_AssetSeqNumPath"),
								new TemplateField<string>(() => model.AssetTaskCode, "WorkTask_AssetTaskCode"),
								new TemplateField<string>(() => model.AssetTaskDescription, "WorkTask_AssetTaskDescription"),
								new TemplateField<string>(() => model.AssetTaskDescriptionLong, "WorkTask_AssetTaskDescriptionLong"),
								new TemplateField<short?>(() => model.AssetTaskSequenceNumber, "WorkTask_AssetTaskSequenceNumber"),
								new TemplateField<System.DateTime?>(() => model.CompletedOn, "WorkTask_CompletedOn"),
								new TemplateField<double?>(() => model.CompletedOnMeterReading, "WorkTask_CompletedOnMeterReading"),
								new TemplateField<string>(() => model.ComponentPath, "WorkTask_ComponentPath"),
								new TemplateField<string>(() => model.ComponentSeqNumPath, "WorkTask_ComponentSeqNumPath"),
								new TemplateField<int>(() => model.ErrorCount, "WorkTask_ErrorCount"),
								new TemplateField<int>(() => model.FollowupTaskCount, "WorkTask_FollowupTaskCount"),
								new TemplateField<short?>(() => model.FollowUpTaskSequenceNumber, "WorkTask_FollowUpTaskSequenceNumber"),
								new TemplateField<bool?>(() => model.FollowUpTaskTriggerWhenLower1Exceeded, "WorkTask_FollowUpTaskTriggerWhenLower1Exceeded"),
								new TemplateField<bool?>(() => model.FollowUpTaskTriggerWhenLower2Exceeded, "WorkTask_FollowUpTaskTriggerWhenLower2Exceeded"),
								new TemplateField<bool?>(() => model.FollowUpTaskTriggerWhenUpper1Exceeded, "WorkTask_FollowUpTaskTriggerWhenUpper1Exceeded"),
								new TemplateField<bool?>(() => model.FollowUpTaskTriggerWhenUpper2Exceeded, "WorkTask_FollowUpTaskTriggerWhenUpper2Exceeded"),
								new TemplateField<string>(() => model.GroupKey, "WorkTask_GroupKey"),
								new TemplateField<bool?>(() => model.InspectionPassed, "WorkTask_InspectionPassed"),
								new TemplateField<bool?>(() => model.IsComplete, "WorkTask_IsComplete"),
								new TemplateField<bool?>(() => model.IsReadingRequired, "WorkTask_IsReadingRequired"),
								new TemplateField<string>(() => model.MeterReadingUnitOfMeasurementCode, "WorkTask_MeterReadingUnitOfMeasurementCode"),
								new TemplateField<double?>(() => model.MonitoringPointLowerCriticalBound, "WorkTask_MonitoringPointLowerCriticalBound"),
								new TemplateField<double?>(() => model.MonitoringPointLowerWarningBound, "WorkTask_MonitoringPointLowerWarningBound"),
								new TemplateField<double?>(() => model.MonitoringPointReadingValue, "WorkTask_MonitoringPointReadingValue"),
								new TemplateField<bool?>(() => model.MonitoringPointTypeBoundsBasedOnReferenceValue, "WorkTask_MonitoringPointTypeBoundsBasedOnReferenceValue"),
								new TemplateField<bool?>(() => model.MonitoringPointTypeHasLowerCriticalBound, "WorkTask_MonitoringPointTypeHasLowerCriticalBound"),
								new TemplateField<bool?>(() => model.MonitoringPointTypeHasLowerWarningBound, "WorkTask_MonitoringPointTypeHasLowerWarningBound"),
								new TemplateField<bool?>(() => model.MonitoringPointTypeHasUpperCriticalBound, "WorkTask_MonitoringPointTypeHasUpperCriticalBound"),
								new TemplateField<bool?>(() => model.MonitoringPointTypeHasUpperWarningBound, "WorkTask_MonitoringPointTypeHasUpperWarningBound"),
								new TemplateField<string>(() => model.MonitoringPointUnitOfMeasurementCode, "WorkTask_MonitoringPointUnitOfMeasurementCode"),
								new TemplateField<double?>(() => model.MonitoringPointUpperCriticalBound, "WorkTask_MonitoringPointUpperCriticalBound"),
								new TemplateField<double?>(() => model.MonitoringPointUpperWarningBound, "WorkTask_MonitoringPointUpperWarningBound"),
								new TemplateField<short?>(() => model.SequenceNumber, "WorkTask_SequenceNumber"),
								new TemplateField<short?>(() => model.SubTaskSequenceNumber, "WorkTask_SubTaskSequenceNumber"),
								new TemplateField<string>(() => model.TaskAssetCode, "WorkTask_TaskAssetCode"),
								new TemplateField<string>(() => model.TaskAssetDescription, "WorkTask_TaskAssetDescription"),
								new TemplateField<string>(() => model.TaskComponentCode, "WorkTask_TaskComponentCode"),
								new TemplateField<string>(() => model.TaskComponentDescription, "WorkTask_TaskComponentDescription"),
								new TemplateField<bool?>(() => model.TaskIsInspection, "WorkTask_TaskIsInspection"),
								new TemplateField<bool?>(() => model.TaskIsMandatory, "WorkTask_TaskIsMandatory"),
								new TemplateField<string>(() => model.TaskMeterCode, "WorkTask_TaskMeterCode"),
								new TemplateField<string>(() => model.TaskMeterDescription, "WorkTask_TaskMeterDescription"),
								new TemplateField<string>(() => model.TaskMonitoringPointCode, "WorkTask_TaskMonitoringPointCode"),
								new TemplateField<string>(() => model.TaskMonitoringPointDescription, "WorkTask_TaskMonitoringPointDescription"),
								new TemplateField<int?>(() => model.TaskSchedulingKind, "WorkTask_TaskSchedulingKind"),
								new TemplateField<int?>(() => model.TaskSchedulingMethod, "WorkTask_TaskSchedulingMethod"),
								new TemplateField<Models.TaskType>(() => model.TaskType, "WorkTask_TaskType"),
								new TemplateField<string>(() => model.WorkOrderCode, "WorkTask_WorkOrderCode"),
								new TemplateField<string>(() => model.Notes, "WorkTask_Notes"),
							};
			// A new list is returned on every call, so a caller that filters or appends fields
			// changes only its own copy.
			return fields;
		}

		/// <summary>
		/// Convenience for callers without an instance. Because the class has no state, a new
		/// instance per call gives the same result as reusing one.
		/// </summary>
		public static List<ITemplateField> CreateInstance(Models.WorkTask model)
		{
			return new WorkTaskTemplateMappings().Create(model);
		}
	}
}
