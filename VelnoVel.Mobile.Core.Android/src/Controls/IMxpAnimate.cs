/*
 * Defines IMxpAnimate, which animates a view using a loose parameter dictionary, plus the string
 * keys used to fill that dictionary.
 */
using System.Collections.Generic;
using Android.Views;

namespace VelnoVel.Mobile.Core.Controls
{
    public interface IMxpAnimate
    {
        void Animate(View viewToAnimate, Dictionary<string, object> parameters);
    }

    /// <summary>
    /// Keys for the Animate parameters dictionary; values are untyped objects, so callers and
    /// implementations must agree on each value's type.
    /// </summary>
    public static class MxpAnimationPropertyConstants
    {
        public const string LeftParameter = "left";
        public const string DurationParameter = "duration";
        public const string DelayParameter = "delay";
        public const string Callback = "callback";
        public const string FromAngle = "fromAngle";
        public const string ToAngle = "toAngle";
        public const string SecondView = "secondView";
    }
}
