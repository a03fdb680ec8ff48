/*
 * Flags whose numeric values match System.Reflection.BindingFlags, so a cast keeps their meaning;
 * PublicProperties is 4 | 16 = 20 and DeclaredStaticBindingFlags is 2 | 8 | 16 = 26.
 */
using System;

namespace VelnoVel.Core
{
    [Flags]
    public enum ReflectionFlags
    {
        Instance = 4,
        Static = 8,
        Public = 16,
        NonPublic = 32,
        FlattenHierarchy = 64,
        PublicProperties = Instance | Public,
        // 2 is BindingFlags.DeclaredOnly.
        DeclaredStaticBindingFlags = 2 | Static | Public,
    }
}
