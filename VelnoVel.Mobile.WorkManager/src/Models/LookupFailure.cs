/*
 * Local lookup record for a failure, with code, description, ids and the server id of its failure
 * type; LookupModelMap maps it to the LookupFailures table.
 */
using SQLite;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupFailure : Entity, ILookupModel {

        #region variables

        private string _code;
        private string _description;
        /// <summary>
        /// Id is a nullable int while ServerId is a long, so a new record reads Id null and
        /// ServerId 0.
        /// </summary>
        private int? _id;
        private long _serverId;
        /// <summary>
        /// A non-nullable long, the same type as LookupFailureType.ServerId, so an unset value
        /// reads 0 rather than null.
        /// </summary>
        private long _failureTypeServerId;
        /// <summary>
        /// Optional, so the record need not belong to one user profile connection.
        /// </summary>
        private int? _userProfileConnectionId;

        #endregion

        #region accessors

        public string Code {
            get {
                return _code;
            }
            set {
                SetProperty (ref _code, value);
            }
        }

        public string Description {
            get {
                return _description;
            }
            set {
                SetProperty (ref _description, value);
            }
        }

        public int? Id {
            get {
                return _id;
            }
            set {
                SetProperty (ref _id, value);
            }
        }

        public long ServerId {
            get {
                return _serverId;
            }
            set {
                SetProperty (ref _serverId, value);
            }
        }

        public long FailureTypeServerId {
            get {
                return _failureTypeServerId;
            }
            set {
                SetProperty (ref _failureTypeServerId, value);
            }
        }

        public int? UserProfileConnectionId {
            get {
                return _userProfileConnectionId;
            }
            set {
                SetProperty (ref _userProfileConnectionId, value);
            }
        }

        #endregion
    }
}
