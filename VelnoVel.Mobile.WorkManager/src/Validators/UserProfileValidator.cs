/*
 * Marks a UserProfile's first and last names as required and visible.
 */
using VelnoVel.Core.Validations;
using VelnoVel.Core.Validations.Validators;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Validators
{
    [ValidationMetadata(typeof(UserProfile))]
    public class UserProfileValidator
    {
        [Required]
        [Visible]
        public string FirstName { get; set; }

        [Required]
        [Visible]
        public string LastName { get; set; }
    }
}
