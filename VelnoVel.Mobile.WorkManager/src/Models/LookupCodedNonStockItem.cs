/*
 * Local lookup record for a coded non-stock item. It carries its code and description plus its
 * unit and its supplier, each stored as a code, a description and an optional server id. Every
 * property goes through the SetProperty helper of Entity. It implements ILookupModel but has no
 * entry in LookupModelMap, so GetDatabaseTableName<LookupCodedNonStockItem> fails its assertion.
 */
using SQLite;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupCodedNonStockItem : Entity, ILookupModel {

        #region variables
        private string _code;
        private string _description;
        /// <summary>
        /// Id is a nullable int and ServerId a non-nullable long, so on a new record Id reads null
        /// and ServerId reads 0.
        /// </summary>
        private int? _id;
        private long _serverId;
        /// <summary>
        /// Optional, so a record need not be tied to a user profile connection.
        /// </summary>
        private int? _userProfileConnectionId;
        private string _unitCode;
        private string _unitDescription;
        /// <summary>
        /// Unlike ServerId, the unit and supplier server ids are nullable and can be absent. The
        /// matching code and description strings are set separately, so they may hold values even
        /// when the id is null.
        /// </summary>
        private long? _unitServerId;
        private string _supplierCode;
        private string _supplierDescription;
        private long? _supplierServerId;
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

        public string UnitCode {
            get {
                return _unitCode;
            }
            set {
                SetProperty (ref _unitCode, value);
            }
        }

        public string UnitDescription {
            get {
                return _unitDescription;
            }
            set {
                SetProperty (ref _unitDescription, value);
            }
        }

        public long? UnitServerId {
            get {
                return _unitServerId;
            }
            set {
                SetProperty (ref _unitServerId, value);
            }
        }

        public string SupplierCode {
            get {
                return _supplierCode;
            }
            set {
                SetProperty (ref _supplierCode, value);
            }
        }

        public string SupplierDescription {
            get {
                return _supplierDescription;
            }
            set {
                SetProperty (ref _supplierDescription, value);
            }
        }

        public long? SupplierServerId {
            get {
                return _supplierServerId;
            }
            set {
                SetProperty (ref _supplierServerId, value);
            }
        }

        #endregion
    }
}
