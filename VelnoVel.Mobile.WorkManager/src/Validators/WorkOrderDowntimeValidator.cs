/*
 * Declares validation rules for a work order downtime record: a time loss reason code, and a
 * down-to time that must come after down-from and lie no more than about a day ahead. Custom
 * checks receive the value, a context whose Target is the record, and a results collection; each
 * failing check adds an error to the collection and returns false. The Required rule receives the
 * record itself.
 */
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;
using System;


namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(WorkOrderDowntime))]
    public class WorkOrderDowntimeValidator
    {
        [Visible]
        [Required(nameof(WorkOrderDowntimeValidator.TimeLossReasonRequired))]
        public string TimeLossReasonCode { get; set; }

        [Visible]
        [CustomValidation(nameof(WorkOrderDowntimeValidator.DownFromMustBeLessThanDownTo))]
        [CustomValidation(nameof(WorkOrderDowntimeValidator.ValidateDownToIsWithinNowPlusTwentyFourHours))]
        public DateTime? DownTo { get; set; }


        public static bool ValidateDownToIsWithinNowPlusTwentyFourHours(DateTime? downTo, ValidationContext context, Notification results)
        {
            if (downTo != null)
            {
                // The cutoff is the current UTC time plus 24 hours and one minute, and down-to is
                // compared as it stands; with now at 10:00, a down-to of 10:00:59 the next day
                // passes and 10:01 fails. A null down-to passes.
                var validateDatetime = SystemTime.UtcNow().AddHours(24).AddMinutes(1);
                if (downTo >= validateDatetime)
                {
                    results.Add(new ValidationResult(AppResources.MessageDownToWithinOneDay, SeverityType.Error, context));
                    return false;
                }
            }

            return true;
        }

        public static bool DownFromMustBeLessThanDownTo(DateTime? downTo, ValidationContext context, Notification results)
        {
            var workOrderDowntime = (WorkOrderDowntime)context.Target;
            // If either time is missing, the check passes.
            if (workOrderDowntime.DownFrom != null && downTo != null)
            {
                var toDownFrom = TimeSpan.FromTicks(workOrderDowntime.DownFrom.Value.Ticks);
                var toDownTo = TimeSpan.FromTicks(downTo.Value.Ticks);

                // Convert.ToInt64 rounds to the nearest whole minute, with halves going to the
                // even value. So 10:00:10 and 10:00:25 both become 10:00 and fail as equal, while
                // 10:00:40 rounds up to 10:01 and passes against 10:00:10.
                var downFromMinutes = Convert.ToInt64(toDownFrom.TotalMinutes);
                var downToMinutes = Convert.ToInt64(toDownTo.TotalMinutes);

                if (downFromMinutes >= downToMinutes)
                {
                    results.Add(new ValidationResult(AppResources.MessageDownFromMustBeLessThanDownTo, SeverityType.Error, context));
                    return false;
                }
            }
            return true;
        }

        public static bool TimeLossReasonRequired(WorkOrderDowntime workOrderDowntime, ValidationContext context)
        {
            // Returns true when the reason code is null or empty.
            var valid = string.IsNullOrEmpty(workOrderDowntime.TimeLossReasonCode);
            return valid;
        }
    }
}
