/*
 * Hooks around a validation run: one receives the context, the other the context and its
 * Notification results.
 */
namespace VelnoVel.Core.Validations
{
    public interface IValidationHandler
    {
        void OnValidationExecuted(ValidationContext context, Notification results);
        void OnValidationExecuting(ValidationContext context);
    }
}
