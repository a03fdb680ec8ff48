using System;

namespace VelnoVel.Mobile.Core
{
    public static class JavaTypeExtensions
    {
        /// <summary>
        /// The Java class name Android knows the managed type by (its [Register] name, dotted).
        /// </summary>
        public static string JavaClassName(this Type type)
        {
            return Java.Lang.Class.FromType(type).Name;
        }
    }
}
