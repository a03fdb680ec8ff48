using System;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http.Formatting;

namespace VelnoVel.Mobile.WorkManager.Models {
    /// <summary>
    /// Represents all of the information surrounding an identity's auto login token.
    /// </summary>
    public class IdentityAutoLoginTokenGetOutput : IHttpEntity, IHttpWireContainer {

        #region accessors

        /// <summary>
        /// The UTC expiry date of the auto login token.
        /// </summary>
        public DateTime? AutoLoginTokenExpiryDate {
            // Documented as UTC; null means no expiry was returned.
            get; set;
        }

        /// <summary>
        /// The status of the identity.
        /// </summary>
        public string Status {
            get; set;
        }

        /// <summary>
        /// The auto login token. If this has a value, that can be used to automatically log the
        /// identity in.
        /// </summary>
        public string Token {
            // Usable only when it holds a value, as the summary above states.
            get; set;
        }

        #endregion
    }
}
