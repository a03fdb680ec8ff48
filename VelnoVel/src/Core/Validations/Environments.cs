/*
 * Flags for where a rule applies; All is 1 | 2 = 3, both bits set.
 */
using System;

namespace VelnoVel.Core.Validations
{
    [Flags]
    public enum Environments
    {
        None = 0x00,
        ClientOnly = 0x01,
        ServerOnly = 0x02,
        All = ClientOnly | ServerOnly
    }
}
