/*
 * Local lookup record for a repair type with code, description, local and server ids and an
 * optional connection id; LookupModelMap maps it to the LookupRepairTypes table.
 */
using SQLite;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupRepairType : Entity, ILookupModel {

        #region variables

        private string _code;
        private string _description;
        /// <summary>
        /// Id is nullable while ServerId is a plain long, so a fresh record reads Id null and
        /// ServerId 0.
        /// </summary>
        private int? _id;
        private long _serverId;
        /// <summary>
        /// Optional, so a repair type record need not be tied to one user profile connection.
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
