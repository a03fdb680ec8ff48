/*
 * Direction of an animation; Left is 0 and therefore the default.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.WorkManager.Events
{
    public enum AnimationDirection
    {
        Left,
        Right
    }
}
