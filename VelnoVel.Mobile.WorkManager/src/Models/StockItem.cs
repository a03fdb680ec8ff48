/*
 * A persistable lookup record for a stock item, carrying its code and description plus the code,
 * description and server id of its unit. Every setter goes through Entity's SetProperty rather
 * than assigning its backing field directly, so any change handling in that base applies to each
 * property.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public class StockItem : Entity, ILookupModel
    {
        private string _code;
        private string _description;
        private int? _id;
        private long _serverId;
        private string _unitCode;
        private string _unitDescription;
        /// <summary>
        /// UnitServerId is nullable while ServerId is not, so an item can exist without a unit
        /// reference.
        /// </summary>
        private long? _unitServerId;
        private int? _userProfileConnectionId;

        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public int? Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public long ServerId
        {
            get { return _serverId; }
            set { SetProperty(ref _serverId, value); }
        }

        public int? UserProfileConnectionId
        {
            get { return _userProfileConnectionId; }
            set { SetProperty(ref _userProfileConnectionId, value); }
        }

        public string UnitCode
        {
            get { return _unitCode; }
            set { SetProperty(ref _unitCode, value); }
        }

        public string UnitDescription
        {
            get { return _unitDescription; }
            set { SetProperty(ref _unitDescription, value); }
        }

        public long? UnitServerId
        {
            get { return _unitServerId; }
            set { SetProperty(ref _unitServerId, value); }
        }
    }
}
