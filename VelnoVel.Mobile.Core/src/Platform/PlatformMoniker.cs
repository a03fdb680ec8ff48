/*
 * Flag values for target platforms; All is 0x03, with both the Android and iOS bits set.
 */
using System;

namespace VelnoVel.Mobile.Core.Platform
{
    [Flags]
    public enum PlatformMoniker
    {
        Android = 0x01,
        iOS = 0x02,
        All = Android | iOS
    }
}
