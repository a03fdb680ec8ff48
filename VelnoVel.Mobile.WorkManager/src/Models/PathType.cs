/*
 * Says whether a path refers to an asset or a component; Asset is 0.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public enum PathType
    {
        Asset,
        Component
    }
}
