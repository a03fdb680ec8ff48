using System;
using System.Collections.Generic;

namespace VelnoVel.Core.Validations
{
    /// <summary>
    /// A set of metadata types to register with <see cref="ValidationMap"/> in one call.
    /// </summary>
    public interface IValidationMap : IEnumerable<Type>
    {
    }
}
