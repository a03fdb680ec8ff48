/*
 * An entity that can refer to a parent through a nullable ParentId.
 */
using System;

namespace VelnoVel.Core.Model
{
    public interface IDetailEntity : IEntity
    {
        Nullable<Int64> ParentId { get; set; }      
    }
}
