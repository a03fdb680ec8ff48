/*
 * Common entity shape: nullable id and tracking id, edit state, version and last-modified fields,
 * plus snapshot methods with an optional include-children flag.
 */
using System;
using VelnoVel.Model;


namespace VelnoVel.Core.Model
{
    public interface IEntity
    {
        EditState EditState { get; set; }
        Int64? Id { get; set; }
        Int64? LastModifiedByUserId { get; set; }
        DateTime LastModifiedOn { get; set; }
        Int64? TrackingId { get; set; }
        int Version { get; set; }
        void MakeSnapshot();
        void MakeSnapshot(bool includeChildren);
    }
}
