/*
 * Mobile work status. The values rise in the listed order, and none of them is 0, so an unset
 * field matches no member.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public enum MobileStatus
    {
        NotRead = 5,
        NotStarted = 10,
        Started = 20,
        Paused = 30,
        AwaitingCompletion = 40,
        Completed = 50
    }
}
