/*
 * Data contract enum for an entity's edit state; None is 0 and so the default value.
 */
using System.Runtime.Serialization;

namespace VelnoVel.Model
{
    [DataContract(Namespace = "http://schemas.pragmaproducts.com/synedex/v1")]
    public enum EditState
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        New = 1,
        [EnumMember]
        Update = 2,
        [EnumMember]
        Delete = 3
    }
}
