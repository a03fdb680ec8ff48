/*
 * Derives work-task state from monitoring-point readings. FindMonitoringPointReadingStatus copies
 * a task's reading and bound fields into a MonitoringPointReading and classifies the reading,
 * checking upper critical, upper warning, lower critical, then lower warning.
 * UpdateIsReadingRequiredMainTaskInspectionPassed writes that result to a completed main task as
 * InspectionPassed. ComputeTaskIsActive reads InspectionPassed and the reading of a follow-up's
 * main task, so main tasks should be updated before follow-ups are evaluated.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public static class WorkTaskExtensions
    {
        /// <summary>
        /// Tasks that are not follow-ups are always active. A follow-up is active only when its
        /// main task is complete, has InspectionPassed equal to false, and its reading status
        /// matches one of the follow-up's trigger flags.
        /// </summary>
        public static bool ComputeTaskIsActive(this WorkTask workTask, List<WorkTask> allWorkTasks)
        {
            var workTaskIsActive = true;
            if (workTask.IsFollowUpTask)
            {
                // The main task is the first entry in allWorkTasks that shares the follow-up's
                // AssetTaskId and is a main task. Any later matches are ignored.
                var parentTaskOfFollowUpTask = allWorkTasks.FirstOrDefault(x => x.AssetTaskId == workTask.AssetTaskId && x.IsMainTask);
                if (parentTaskOfFollowUpTask == null)
                {
                    // A follow-up with no main task in the list can never become active.
                    workTaskIsActive = false;
                }
                else
                {
                    workTaskIsActive =
                        parentTaskOfFollowUpTask.IsComplete == true &&
                        parentTaskOfFollowUpTask.InspectionPassed == false &&
                        CanTriggerFollowUpTask(parentTaskOfFollowUpTask, workTask);
                }
            }

            return workTaskIsActive;
        }

        public static MonitoringPointReadingStatus FindMonitoringPointReadingStatus(this WorkTask workTask)
        {
            var monitoringPointReading = new MonitoringPointReading(
                workTask.MonitoringPointReadingValue,
                workTask.MonitoringPointTypeHasLowerCriticalBound,
                workTask.MonitoringPointTypeHasLowerWarningBound,
                workTask.MonitoringPointTypeHasUpperCriticalBound,
                workTask.MonitoringPointTypeHasUpperWarningBound,
                workTask.MonitoringPointLowerCriticalBound,
                workTask.MonitoringPointLowerWarningBound,
                workTask.MonitoringPointUpperCriticalBound,
                workTask.MonitoringPointUpperWarningBound);

            // A task without a reading gets None. The inspection update and the trigger check both
            // treat None as not failing.
            if (monitoringPointReading.Reading == null)
            {
                return MonitoringPointReadingStatus.None;
            }

            // The order decides which status is reported when several bounds are crossed. Upper
            // bounds are checked before lower bounds, and critical before warning. For example,
            // with an upper warning bound of 80 and an upper critical bound of 100, a reading of
            // 120 gives UpperCriticalBoundExceeded, while a reading of exactly 100 gives
            // UpperWarningBoundExceeded because the comparisons are strict.
            if (IsUpperCriticalBoundExceeded(monitoringPointReading))
            {
                return MonitoringPointReadingStatus.UpperCriticalBoundExceeded;
            }

            if (IsUpperWarningBoundExceeded(monitoringPointReading))
            {
                return MonitoringPointReadingStatus.UpperWarningBoundExceeded;
            }

            if (IsLowerCriticalBoundExceeded(monitoringPointReading))
            {
                return MonitoringPointReadingStatus.LowerCriticalBoundExceeded;
            }

            if (IsLowerWarningBoundExceeded(monitoringPointReading))
            {
                return MonitoringPointReadingStatus.LowerWarningBoundExceeded;
            }

            return MonitoringPointReadingStatus.ReadingOk;
        }

        public static void UpdateIsReadingRequiredMainTaskInspectionPassed(this WorkTask workTask)
        {
            // Only completed main tasks that require a reading and have both a monitoring point
            // and a value are changed. Every other task keeps its existing InspectionPassed.
            if (workTask.IsMainTask && workTask.IsReadingRequired == true && workTask.TaskMonitoringPointId != null && workTask.MonitoringPointReadingValue != null &&
                workTask.IsComplete == true)    
            {
                var monitoringPointReadingStatus = FindMonitoringPointReadingStatus(workTask);
                // Any exceeded bound, warning or critical, fails the inspection.
                var inspectionFailed = !(monitoringPointReadingStatus == MonitoringPointReadingStatus.None ||
                    monitoringPointReadingStatus == MonitoringPointReadingStatus.ReadingOk);
                workTask.InspectionPassed = !inspectionFailed;
            }
        }


        /// <summary>
        /// If the parent does not require a reading, every follow-up can trigger. Otherwise the
        /// parent's status selects one flag on the follow-up: the Lower2 and Upper2 flags pair with
        /// critical statuses, and Lower1 and Upper1 with warning statuses. None and ReadingOk match
        /// no case, so they leave canTrigger false.
        /// </summary>
        private static bool CanTriggerFollowUpTask(WorkTask parentTask, WorkTask followUpTask)
        {
            var canTrigger = false;
            var monitoringPointReadingStatus = parentTask.FindMonitoringPointReadingStatus();
            if (parentTask.IsReadingRequired == true)
            {
                switch (monitoringPointReadingStatus)
                {
                    case MonitoringPointReadingStatus.LowerCriticalBoundExceeded:
                        if (followUpTask.FollowUpTaskTriggerWhenLower2Exceeded == true)
                        {
                            canTrigger = true;
                        }
                        break;
                    case MonitoringPointReadingStatus.LowerWarningBoundExceeded:
                        if (followUpTask.FollowUpTaskTriggerWhenLower1Exceeded == true)
                        {
                            canTrigger = true;
                        }
                        break;
                    case MonitoringPointReadingStatus.UpperWarningBoundExceeded:
                        if (followUpTask.FollowUpTaskTriggerWhenUpper1Exceeded == true)
                        {
                            canTrigger = true;
                        }
                        break;
                    case MonitoringPointReadingStatus.UpperCriticalBoundExceeded:
                        if (followUpTask.FollowUpTaskTriggerWhenUpper2Exceeded == true)
                        {
                            canTrigger = true;
                        }
                        break;
                }
            }
            else
            {
                canTrigger = true;
            }

            return canTrigger;
        }

        /// <summary>
        /// The four Has helpers treat an unset flag as meaning that no bound is set, so that side
        /// is never reported as exceeded.
        /// </summary>
        private static bool HasLowerCriticalBound(MonitoringPointReading reading)
        {
            if (reading.HasLowerCriticalBound.HasValue)
            {
                return reading.HasLowerCriticalBound.Value;
            }

            return false;
        }

        private static bool HasLowerWarningBound(MonitoringPointReading reading)
        {
            if (reading.HasLowerWarningBound.HasValue)
            {
                return reading.HasLowerWarningBound.Value;
            }

            return false;
        }

        private static bool HasUpperCriticalBound(MonitoringPointReading reading)
        {
            if (reading.HasUpperCriticalBound.HasValue)
            {
                return reading.HasUpperCriticalBound.Value;
            }

            return false;
        }

        private static bool HasUpperWarningBound(MonitoringPointReading reading)
        {
            if (reading.HasUpperWarningBound.HasValue)
            {
                return reading.HasUpperWarningBound.Value;
            }

            return false;
        }

        /// <summary>
        /// The lower checks use a strict less-than, so a reading equal to the bound is not
        /// exceeded. A null Reading never reaches here, because FindMonitoringPointReadingStatus
        /// returns None first.
        /// </summary>
        private static bool IsLowerCriticalBoundExceeded(MonitoringPointReading reading)
        {
            if (HasLowerCriticalBound(reading) && reading.Reading < reading.LowerCriticalBound)
            {
                return true;
            }

            return false;
        }

        private static bool IsLowerWarningBoundExceeded(MonitoringPointReading reading)
        {
            if (HasLowerWarningBound(reading) && reading.Reading < reading.LowerWarningBound)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The upper checks use a strict greater-than, mirroring the lower checks.
        /// </summary>
        private static bool IsUpperCriticalBoundExceeded(MonitoringPointReading reading)
        {
            if (HasUpperCriticalBound(reading) && reading.Reading > reading.UpperCriticalBound)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// FindMonitoringPointReadingStatus calls this only after the critical check has failed. A
        /// reading above both upper bounds is therefore reported as critical rather than warning.
        /// </summary>
        private static bool IsUpperWarningBoundExceeded(MonitoringPointReading reading)
        {
            if (HasUpperWarningBound(reading) && reading.Reading > reading.UpperWarningBound)
            {
                return true;
            }

            return false;
        }
    }
}
