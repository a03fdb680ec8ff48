/*
 * Describes the fields a work order needs at sign-off and adds static checks for the artisan and
 * client signatures and their names. CompletedOn, ContractorWorkPerformed and WorkStartedOn carry
 * Required. The four signature members are checked by the CustomValidation methods, whose
 * attribute strings match the property names and whose first parameters have those properties'
 * types. Each check reads the SystemOptions stored under the "SystemOptions" key of the
 * ValidationContext items, so the caller must put it there before validating. A failure adds a
 * context error to the Notification and returns false.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.WorkManager.Features;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Models
{
    [ValidationMetadata(typeof(WorkOrder), 1L)]
    public class SignOffWorkOrderValidator
    {
        [Visible]
        public byte[] ClientSignature { get; set; }

        [Visible]
        public string ClientSignatureName { get; set; }

        [Required]
        [Visible]
        public System.DateTime? CompletedOn { get; set; }

        [Required]
        [Visible]
        public string ContractorWorkPerformed { get; set; }

        [Visible]
        public byte[] Signature { get; set; }

        [Visible]
        public string SignatureName { get; set; }

        [Required]
        [Visible]
        public System.DateTime? WorkStartedOn { get; set; }

        [CustomValidation("Signature")]
        public static bool ValidateSignature(byte[] signature, ValidationContext context, Notification results)
        {
            // The cast throws InvalidCastException if the item is not a SystemOptions. A null item
            // only fails once the options are read, and the short-circuit skips that read while
            // the feature check returns false.
            var localSystemOptions = (SystemOptions) context.Items["SystemOptions"];

            // Check if status allows signature and indicates that artisan signature step should be present
            if (!Mxp.App.Features.CanToggleWorkSignOffSignatureSteps() || localSystemOptions.WorkSignOffSignatureOption == WorkSignOffSignatureOption.ArtisanAndClient || localSystemOptions.WorkSignOffSignatureOption == WorkSignOffSignatureOption.Artisan)
            {
                // When the feature check returns false, the artisan signature is required whatever
                // the option. When it returns true, only ArtisanAndClient and Artisan require it,
                // so with Client this check passes. An empty array counts as missing, the same as
                // null.
                if (signature == null || signature.Length == 0)
                {
                    results.Add(context.Error(AppResources.MessageContractorSignatureRequired));
                    return false;
                }
            }

            return true;
        }

        [CustomValidation("SignatureName")]
        public static bool ValidateSignatureName(string signatureName, ValidationContext context, Notification results)
        {
            var localSystemOptions = (SystemOptions) context.Items["SystemOptions"];

            // Check if status allows signature and indicates that artisan signature step should be present
            if (Mxp.App.Features.CanToggleWorkSignOffSignatureSteps() && localSystemOptions.WorkSignOffSignatureOption != WorkSignOffSignatureOption.ArtisanAndClient && localSystemOptions.WorkSignOffSignatureOption != WorkSignOffSignatureOption.Artisan)
                return true;

            // The early return above is the negation of the condition in ValidateSignature, so the
            // name is required exactly when the signature is; keep the two conditions in step when
            // changing either. An empty string fails, but a name of only spaces passes
            // IsNullOrEmpty.
            if (string.IsNullOrEmpty(signatureName))
            {
                results.Add(context.Error(AppResources.MessageContractorSignatureNameRequired));
                return false;
            }
            return true;
        }

        [CustomValidation("ClientSignature")]
        public static bool ValidateClientSignature(byte[] signature, ValidationContext context, Notification results)
        {
            var localSystemOptions = (SystemOptions) context.Items["SystemOptions"];

            // Check if status allows signature and indicates that client signature step should be present
            if (!Mxp.App.Features.CanToggleWorkSignOffSignatureSteps() || localSystemOptions.WorkSignOffSignatureOption == WorkSignOffSignatureOption.ArtisanAndClient || localSystemOptions.WorkSignOffSignatureOption == WorkSignOffSignatureOption.Client)
            {
                // This mirrors the artisan check with Client in place of Artisan. With option
                // Artisan and the feature check true, a missing client signature passes.
                if (signature == null || signature.Length == 0)
                {
                    results.Add(context.Error(AppResources.MessageClientSignatureRequired));
                    return false;
                }
            }

            return true;
        }

        [CustomValidation("ClientSignatureName")]
        public static bool ValidateClientSignatureName(string signatureName, ValidationContext context, Notification results)
        {
            var localSystemOptions = (SystemOptions) context.Items["SystemOptions"];

            // Check if status allows signature and indicates that client signature step should be present
            if (Mxp.App.Features.CanToggleWorkSignOffSignatureSteps() && localSystemOptions.WorkSignOffSignatureOption != WorkSignOffSignatureOption.ArtisanAndClient && localSystemOptions.WorkSignOffSignatureOption != WorkSignOffSignatureOption.Client)
                return true;

            // The name is required exactly when ValidateClientSignature requires the signature,
            // and a name of spaces is accepted.
            if (string.IsNullOrEmpty(signatureName))
            {
                results.Add(context.Error(AppResources.MessageClientSignatureNameRequired));
                return false;
            }
            return true;
        }
    }
}
