/*
 * After a validation run, passes the results to a target that implements
 * ISupportNotifyDataErrorInfo: as errors of context.MemberName when one is set, otherwise as
 * class-level errors. Targets of other types are ignored, and OnValidationExecuting does nothing.
 */
using System.Linq;
using VelnoVel.Core.Validations.Validators;

namespace VelnoVel.Core.Validations
{
	public class NotifyDataErrorInfoHandler : IValidationHandler
	{
		public void OnValidationExecuted(ValidationContext context, Notification results)
		{
			var supportNotifyDataErrorInfo = context.Target as ISupportNotifyDataErrorInfo;

			if (supportNotifyDataErrorInfo != null)
			{
				if (context.MemberName != null)
				{
					supportNotifyDataErrorInfo.ProcessPropertyValidationErrors(context.MemberName, results.Cast<ValidationResult>().ToList());
				}
				else
				{
					supportNotifyDataErrorInfo.ProcessClassValidationErrors(results.Cast<ValidationResult>().ToList());
				}
			}
		}

		public void OnValidationExecuting(ValidationContext context)
		{
		}
	}
}
