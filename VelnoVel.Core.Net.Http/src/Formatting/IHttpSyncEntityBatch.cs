/*
 * Describes a batch of HttpSyncEntity items sent under one profile Guid, with an optional long
 * batch Id, plus an enum of the change kinds a synced entity can have.
 */
namespace VelnoVel.Core.Net.Http.Formatting
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    #endregion

    public interface IHttpSyncEntityBatch : IHttpEntity
    {
        long? Id
        {
            get;
            set;
        }

        Guid ProfileId
        {
            get;
            set;
        }

        IEnumerable<HttpSyncEntity> SyncEntities
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Each change kind is tagged with a one-letter EntityValue code, I, U or D, and marked
    /// EnumMember for data contract serialization.
    /// </summary>
    public enum HttpSyncEntityChangeType
    {
        [EnumMember()]
        [EntityValue('I')]
        Insert,
        [EnumMember()]
        [EntityValue('U')]
        Update,
        [EnumMember()]
        [EntityValue('D')]
        Delete
    }
}
