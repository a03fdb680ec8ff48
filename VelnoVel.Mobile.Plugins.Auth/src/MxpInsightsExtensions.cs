#region Using Directives

using System;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Plugins.Auth.Models;
using VelnoVel.Mobile.Plugins.Auth.Resources;

#endregion

namespace VelnoVel.Mobile.Plugins.Auth
{
    /// <summary>
    /// Links the signed-in identity to Insights so later tracking carries its IdentityKey.
    /// </summary>
    public static class MxpInsightsExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        ///   Add Identity to Insights
        /// </summary>
        /// <param name="insights"> The insights. </param>
        /// <param name="identity"> The identity. </param>
        /// <exception cref="ArgumentNullException"> Identity is null. </exception>
        public static void AddIdentity(this IMxpInsights insights, SyneDexIdentity identity)
        {
            // Throws ArgumentNullException before anything is logged or sent to Insights.
            Check.ArgumentNotNull(identity);

            Mxp.Logger.Info("Identifying Insights User: {0}", identity.IdentityKey);

            Mxp.Insights.Identify(identity.IdentityKey);
        }

        #endregion
    }
}
