/*
 * Carries a list of notification items, each a message with a severity. It has no JSON attributes,
 * so member names follow the serializer's own settings.
 */
using VelnoVel.Core.Net.Http.Hypermedia;
using System.Collections.Generic;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpNotificationContainer : IHttpWireContainer
    {
        #region Ctors and Dtors

        #endregion

        #region Properties
        public List<HttpNotificationItemContainer> Notifications { get; set; }

        #endregion

        #region Methods

        #endregion
    }
}
