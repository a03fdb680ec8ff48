/*
 * Builds a view or edit intent for the picked file's MIME type and asks the package manager which
 * activity would handle it. The handler found, if any, is wrapped in a result whose flag says
 * whether any application was found.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using VelnoVel.Mobile.Core.Device;

namespace VelnoVel.Mobile.WorkManager.Validators
{
    /// <summary>
    /// Finds the installed application that opens a picked file's MIME type, for viewing or for editing.
    /// </summary>
    public class SupportedApplicationsValidator : ISupportedApplicationsValidator
    {
        /// <summary>
        /// The handler's package name is appended to this prefix to form its store page address.
        /// </summary>
        private const string AppStoreUrl = "https://play.google.com/store/apps/details?id=";

        public SupportedApplicationsValidatorResults Validate(IFilePickerResult file, bool viewOnly)
        {
            var intent = new Intent(viewOnly ? Intent.ActionView : Intent.ActionEdit);
            intent.SetType(file.MimeType);

            var applications = new List<SupportedApplication>();
            // ResolveActivity gives at most one component, so the list ends with zero or one
            // entry, and null means no installed app handles this type and action.
            var component = intent.ResolveActivity(Application.Context.PackageManager);
            if (component != null)
            {
                applications.Add(new SupportedApplication(component.PackageName, component.PackageName, AppStoreUrl + component.PackageName,
                    new List<string> { file.MimeType }, viewOnly));
            }

            return new SupportedApplicationsValidatorResults(applications.Count > 0, applications);
        }
    }
}
