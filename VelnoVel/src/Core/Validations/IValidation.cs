/*
 * Validation engine contract: IValidationHandler hooks, exposed only as a read-only collection and
 * changed through the add, remove and clear methods, a logger, and validate methods for a whole
 * context, a collection or one property value. The Try variants write into a Notification and
 * return a bool; the others return nothing. Each validate method takes a logFailures flag that
 * defaults to true.
 */
using System.Collections;
using System.Collections.ObjectModel;
using VelnoVel.Core.Logging;
using VelnoVel.Core.Validations.StateRules;

namespace VelnoVel.Core.Validations
{
    public interface IValidation
    {
        ReadOnlyCollection<IValidationHandler> Handlers { get; }
        ILogger Logger { get; set; }
        void AddHandler(IValidationHandler handler);
        void RemoveHandler(IValidationHandler handler);
        void ClearHandlers();
        void ClearHandlers<T>() where T : IValidationHandler;
        bool TryValidate(ValidationContext context, Notification results, bool logFailures = true);
        bool TryValidateCollection(IEnumerable items, ValidationContext context, Notification results, bool logFailures = true);
        bool TryValidateProperty(object value, ValidationContext context, Notification results, bool logFailures = true);
        void UpdateModelState(ModelState modelState, ValidationContext context);
        void UpdatePropertyState(PropertyState propertyState, ValidationContext context);
        void Validate(ValidationContext context, bool logFailures = true);
        void ValidateCollection(IEnumerable items, ValidationContext context, bool logFailures = true);
        void ValidateProperty(object value, ValidationContext context, bool logFailures = true);
    }
}
