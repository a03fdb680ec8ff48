/*
 * A sign-off answer whose entity values are the words Yes, No and Maybe.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public enum SignOff
    {
        [EntityValue("Yes")] Yes,
        [EntityValue("No")] No,
        [EntityValue("Maybe")] Maybe
    }
}
