/*
 * Declares validation rules for a work task's meter completion reading and its monitoring point
 * reading. Each of the three fields names a trigger rule in its Required attribute. The reading
 * value also passes a custom check that compares it with the monitoring point, the completion
 * state and any existing reading id. Nullable flags are compared with == true, so a null flag
 * counts as false throughout.
 */
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;


namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(WorkTask))]
    public class WorkTaskValidator
    {
        [Visible]
        [Required(nameof(WorkTaskValidator.CompletionReadingIsRequiredTriggerRule))]
        public double? CompletedOnMeterReading { get; set; }

        [Visible]
        [Required(nameof(WorkTaskValidator.MonPointReadingValueIsRequiredTaskTriggerRule))]
        [CustomValidation(nameof(WorkTaskValidator.IsValidMonitoringPointReadingValue))]
        public double? MonitoringPointReadingValue { get; set; }

        [Visible]
        [Required(nameof(WorkTaskValidator.MonitoringPointIsRequiredTriggerRule))]
        public long? TaskMonitoringPointId { get; set; }

        public static bool CompletionReadingIsRequiredTriggerRule(WorkTask task, ValidationContext context)
        {
            // Needs a planned task, or one flagged as needing a non-usage reading, plus a non-zero
            // scheduling method, no sub task, completion and a meter. For example, a completed
            // planned task with a meter but with a sub task set is not flagged.
            return (task.TaskSchedulingKind == (int)WorkTaskSchedulingKind.PLANNED ||
                    task.TaskIsNonUsageBasedReadingRequired == true) &&
                    task.TaskSchedulingMethod != 0 && task.SubTaskId == null &&
                    task.IsComplete == true &&
                    task.TaskMeterId != null;
        }

        public static bool IsValidMonitoringPointReadingValue(double? monitoringPointReadingValue, ValidationContext context, Notification results)
        {
            var task = (WorkTask)context.Target;
            var isValid = true;

            // A non-null value can collect both of the first two errors, so isValid tracks the
            // outcome instead of returning at the first failure.
            if (monitoringPointReadingValue != null)
            {
                if (task.TaskMonitoringPointId == null)
                {
                    results.Add(new ValidationResult(AppResources.MessageMonitoringPointReadingValid1,
                        SeverityType.Error, task, nameof(WorkTask.MonitoringPointReadingValue)));
                    isValid = false;
                }
            }

            if (monitoringPointReadingValue != null)
            {
                if (task.IsComplete == null || task.IsComplete == false)
                {
                    results.Add(new ValidationResult(AppResources.MessageMonitoringPointReadingValid2,
                        SeverityType.Error, task, nameof(WorkTask.MonitoringPointReadingValue)));
                    isValid = false;
                }
            }

            // Clearing the value fails when the task still carries a reading id.
            if (monitoringPointReadingValue == null)
            {
                if (task.MonitoringPointReadingId != null)
                {
                    results.Add(new ValidationResult(AppResources.MessageMonitoringPointReadingValid3,
                        SeverityType.Error, task, nameof(WorkTask.MonitoringPointReadingValue)));
                    isValid = false;
                }
            }

            return isValid;
        }

        public static bool MonitoringPointIsRequiredTriggerRule(WorkTask task, ValidationContext context)
        {
            // Flags a task that needs a reading but has no monitoring point.
            return task.IsReadingRequired == true &&
                   task.TaskMonitoringPointId == null;
        }

        public static bool MonPointReadingValueIsRequiredTaskTriggerRule(WorkTask task, ValidationContext context)
        {
            // The value is needed only for a completed inspection task that has a monitoring point
            // and is neither a sub task nor a follow-up.
            return task.TaskIsInspection == true &&
                   task.IsReadingRequired == true &&
                   task.TaskMonitoringPointId != null &&
                   task.SubTaskId == null &&
                   task.FollowUpTaskId == null &&
                   task.IsComplete == true;
        }
    }
}
