/*
 * Declares a check of a picked file that yields SupportedApplicationsValidatorResults, with a flag
 * for view-only use.
 */
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Validators
{
    public interface ISupportedApplicationsValidator
    {
        SupportedApplicationsValidatorResults Validate(IFilePickerResult file, bool viewOnly);       
    }
}
