/*
 * Describes one changed entity for syncing: its type name, id, change type, change time and,
 * optionally, the changed content. The setters are private, so an instance cannot change after
 * construction.
 */
using System;

namespace VelnoVel.Core.Net.Http.Formatting
{
    public class HttpSyncEntity
    {
        #region Ctors and Dtors

        /// <summary>
        /// Chains to the four-argument constructor first, then sets the content.
        /// </summary>
        public HttpSyncEntity(string type, long id, HttpSyncEntityChangeType changeType, DateTime changedOn, IHttpEntity content) : this(type, id, changeType, changedOn)
        {
            Content = content;
        }

        /// <summary>
        /// Leaves Content null, because this form carries no payload.
        /// </summary>
        public HttpSyncEntity(string type, long id, HttpSyncEntityChangeType changeType, DateTime changedOn)
        {
            Type = type;
            Id = id;
            ChangeType = changeType;
            ChangedOn = changedOn;
        }

        #endregion

        #region Properties

        public DateTime ChangedOn { get; private set; }
        public HttpSyncEntityChangeType ChangeType { get; private set; }
        public IHttpEntity Content { get; private set; }
        public long Id { get; private set; }
        public string Type { get; private set; }

        #endregion
    }
}
