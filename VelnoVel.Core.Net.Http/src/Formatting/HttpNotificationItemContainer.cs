/*
 * Holds one notification: a message and a severity, both free strings with no validation or fixed
 * set of values.
 */
using VelnoVel.Core.Net.Http.Hypermedia;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpNotificationItemContainer
    {
        #region Ctors and Dtors

        #endregion

        #region Properties
        public string Message { get; set; }

        public string Severity { get; set; }

        #endregion

        #region Methods

        #endregion
    }
}
