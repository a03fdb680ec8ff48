using System;

namespace VelnoVel.Core
{
    /// <summary>
    /// Marks code left out of test-coverage figures.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class CoverageExcludeAttribute : Attribute
    {
    }
}
