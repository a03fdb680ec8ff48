/*
 * Validates a UserProfileConnection: Name is required, and IsServerVersionSupported, tied to
 * ServerVersion by its attribute, rejects a missing server version and any version below 5.13.
 * Each failure adds exactly one error to the results and returns false.
 */
using VelnoVel.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(UserProfileConnection))]
    public class UserProfileConnectionValidator
    {
        [Required]
        [Visible]
        public string Name { get; set; }

        [Visible]
        public string ServerVersion { get; set; }

        [CustomValidation(nameof(ServerVersion))]
        public static bool IsServerVersionSupported(string serverVersion, ValidationContext context,
            Notification results)
        {
            bool isSupported;

            if (string.IsNullOrEmpty(serverVersion))
            {
                // An empty version gets its own message and skips parsing, so the too-old message
                // is not added as well.
                results.Add(context.Error(AppResources.ServerVersionHasNoValue));
                isSupported = false;
            }
            else
            {
                // Only Major and Minor are compared: 4.99 fails the first test, 5.12 fails the
                // second, while 5.13 and 6.0 pass.
                var v = VersionNumbers.Parse(serverVersion);
                if (v.Major < 5)
                {
                    isSupported = false;
                }
                else if (v.Major == 5 && v.Minor < 13)
                {
                    isSupported = false;
                }
                else
                {
                    isSupported = true;
                }

                if (!isSupported)
                {
                    results.Add(context.Error(AppResources.MessageServerTooOld));
                }
            }

            return isSupported;
        }
    }
}
