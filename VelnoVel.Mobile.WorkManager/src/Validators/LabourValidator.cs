/*
 * Declares the validation rules for a WorkTaskLabour entry through a metadata class whose
 * properties carry attributes that name static rule methods. NormalTime is checked by
 * ValidateDurations, which rejects an entry whose normal time and three overtime fields are all
 * zero. PerformedOn is required only when those four times add up to more than zero, and it may
 * not be later than the current UTC time plus 24 hours and one minute. ValidateStaffMember adds an
 * error when a staff member first name is null or empty.
 */
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(WorkTaskLabour))]
    public class LabourValidator
    {
        [Visible]
        [CustomValidation(nameof(ValidateDurations))]
        public int NormalTime { get; set; }

        [Visible]
        [CustomValidation(nameof(ValidatePerformedOnIsWithinNowPlusTwentyFourHours))]
        [Required(triggerRule: nameof(IsRequiredTimeGreaterThanZeroTriggerRule))]
        public System.DateTime? PerformedOn { get; set; }

        public static bool ValidateDurations(int normalTime, ValidationContext context, Notification results)
        {
            // The model is read from context.Target rather than from normalTime so the three
            // overtime fields can be checked too; the cast throws InvalidCastException if the
            // target is some other non-null type.
            var labour = (WorkTaskLabour) context.Target;

            if (labour.NormalTime == 0 &&
                labour.Overtime1 == 0 &&
                labour.Overtime2 == 0 &&
                labour.Overtime3 == 0)
            {
                results.Add(new ValidationResult(AppResources.MessageLabourTimeSpecified, SeverityType.Error, context));
            }

            return results.IsValid();
        }

        public static bool IsRequiredTimeGreaterThanZeroTriggerRule(
            WorkTaskLabour workTaskLabourItem,
            ValidationContext context
        )
        {
            // Example: NormalTime 0, Overtime1 30, others 0 gives 30, so PerformedOn becomes
            // required; all four at 0 gives 0 and the Required rule is not triggered.
            var totalTimeInMinutes = workTaskLabourItem.NormalTime + workTaskLabourItem.Overtime1 +
                workTaskLabourItem.Overtime2 + workTaskLabourItem.Overtime3;

            return totalTimeInMinutes > 0;
        }

        public static bool ValidatePerformedOnIsWithinNowPlusTwentyFourHours(System.DateTime? performedOn,
            ValidationContext context, Notification results)
        {
            if (performedOn.HasValue)
            {
                // We can tolerate up to about 24 hours (actually, a little more than 24 due to UI rounding). This allows the
                // user to enter a date which is at the start or end of day in an adjacent time zone.
                var limit = SystemTime.UtcNow()
                    .AddHours(24)
                    .AddMinutes(1); // UI doesn't display seconds - add a minute so we let equal values pass.

                // Example: at 10:00 UTC the limit is 10:01 the next day, so 10:01 passes and 10:02
                // fails; DateTime comparison uses ticks and ignores Kind, so a local value is
                // compared as if it were UTC.
                if (performedOn <= limit)
                {
                    return true;
                }
            }
            else
            {
                // A missing date passes here; whether one must be present is decided by the
                // Required rule's trigger.
                return true;
            }

            results.Add(new ValidationResult(AppResources.MessageLabourPerformedOnWithinOneDay, SeverityType.Error, context));
            return false;
        }

        /// <summary>
        /// Only null or empty fails; a name made only of spaces passes.
        /// </summary>
        public static bool ValidateStaffMember(string staffMemberFirstName, ValidationContext context, Notification results)
        {
            if (!string.IsNullOrEmpty(staffMemberFirstName))
            {
                return true;
            }

            results.Add(new ValidationResult(AppResources.NoStaffMemberSpecifiedOnLabour, SeverityType.Error, context));

            return false;
        }
    }
}
