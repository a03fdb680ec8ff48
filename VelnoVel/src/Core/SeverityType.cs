/*
 * Data contract enum for result severity; Error is 0, so default(SeverityType) is Error.
 */
using System.Runtime.Serialization;

namespace VelnoVel.Core
{
    public enum SeverityType
    {
        [EnumMember]
        Error = 0,
        [EnumMember]
        Warning = 1,
        [EnumMember]
        Information = 2
    }
}
