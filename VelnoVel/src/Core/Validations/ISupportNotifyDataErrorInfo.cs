/*
 * Receives validation errors for an object, either at class level or per named property, each with
 * a SeverityType. The Add methods return a ValidationResult, the Process methods take whole lists,
 * and a separate method clears errors; HasLoaded is a settable flag alongside them.
 */
using System.Collections.Generic;

namespace VelnoVel.Core.Validations
{
    public interface ISupportNotifyDataErrorInfo
    {
        bool HasLoaded { get; set; }
        ValidationResult AddClassValidationError(string message, SeverityType severity);
        ValidationResult AddPropertyValidationError(string propertyName, string message, SeverityType severity);
        void ProcessValidationErrors(List<ValidationResult> errors);
        void ProcessClassValidationErrors(List<ValidationResult> errors);
        void ProcessPropertyValidationErrors(string propertyName, List<ValidationResult> errors);
        void ClearValidationErrors();
    }
}
