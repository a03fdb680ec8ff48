/*
 * Local lookup record for a staff member with code, first and last name, a my-team flag and ids;
 * LookupModelMap maps it to the LookupStaffMembers table. Description and Initials are derived
 * from the names and marked Ignore, so SQLite does not store them as columns.
 */
using SQLite;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupStaffMember : Entity, ILookupModel {

        #region variables

        private string _code;
        private string _firstName;
        private int? _id;
        private string _initials;
        private string _lastName;
        /// <summary>
        /// A plain stored flag; nothing in this class sets or derives it.
        /// </summary>
        private bool _myTeam;
        private long _serverId;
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

        [Ignore]
        public string Description {
            get {
                // Joins the names with a space and no null checks, so FirstName "Ann" with no
                // LastName gives "Ann ".
                return _firstName + " " + _lastName;
            }
        }

        public string FirstName {
            get {
                return _firstName;
            }
            set {
                SetProperty (ref _firstName, value);
                // Initials are recomputed after every name change, so they stay in step with both
                // names whichever one was set last.
                this.UpdateInitials ();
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

        [Ignore]
        public string Initials {
            get {
                return _initials;
            }
            // Private setter, so Initials change only through UpdateInitials.
            private set {
                SetProperty (ref _initials, value);
            }
        }
        public string LastName {
            get {
                return _lastName;
            }
            set {
                SetProperty (ref _lastName, value);
                this.UpdateInitials ();
            }
        }

        public bool MyTeam {
            get {
                return _myTeam;
            }
            set {
                SetProperty (ref _myTeam, value);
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

        /// <summary>
        /// Takes the first character of each non-empty name without changing its case: "Ann" and
        /// "lee" give "Al", and "Ann" alone gives "A".
        /// </summary>
        private void UpdateInitials () {
            var firstInitial = string.IsNullOrEmpty (_firstName) 
                ? string.Empty 
                : _firstName.Substring (0, 1);
            var lastInitial = string.IsNullOrEmpty (_lastName) 
                ? string.Empty 
                : _lastName.Substring (0, 1);

            this.Initials = firstInitial + lastInitial;
        }

    }
}
