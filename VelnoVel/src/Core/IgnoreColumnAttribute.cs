using System;

namespace VelnoVel.Core
{
    /// <summary>
    /// Marks a model property that is not stored as a column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class IgnoreColumnAttribute : Attribute
    {
    }
}
