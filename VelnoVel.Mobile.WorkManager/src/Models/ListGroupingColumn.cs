using System;
using VelnoVel.Core;
using SQLite;
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    /// <summary>
    /// Stored choice of a grouping column per connection and list type, persisted with SQLite.
    /// </summary>
    [Table ("ListGroupingColumns")]
    public class ListGroupingColumn : BindableObject, IComparable, ITag {

        #region variables

        private string _columnName;
        private string _displayName;
        private int _id;
        private int _listType;
        private int _seqNr;
        private int _userProfileConnectionId;
        private bool _isSelected;

        #endregion

        /// <summary>
        /// Defaults are applied before the connection id is set.
        /// </summary>
        public ListGroupingColumn (int userProfileConnectionId) {
            ApplyDefaults ();

            this.UserProfileConnectionId = userProfileConnectionId;
        }

        public ListGroupingColumn () {
            ApplyDefaults ();
        }

        /// <summary>
        /// Returns 0 only when all key fields and the column name match, and 1 otherwise. It never
        /// returns a negative value, so it gives equality only and cannot order items. DisplayName
        /// and IsSelected are not compared.
        /// </summary>
        public int CompareTo (object obj) {
            Check.ArgumentNotNull (obj, "obj");

            // Exact type match is required, so subclasses are rejected too.
            Check.Assert (
                obj.GetType () == typeof (ListGroupingColumn),
                () => "Can only compare objects of type ListGroupingColumn"
            );

            var item = (ListGroupingColumn) obj;

            if (this.Id == item.Id &&
                this.UserProfileConnectionId == item.UserProfileConnectionId &&
                this.ListType == item.ListType &&
                this.SeqNr == item.SeqNr &&
                this.ColumnName == item.ColumnName)
                return 0;

            return 1;
        }

        #region accessors

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>The name of the column.</value>
        public string ColumnName {
            get {
                return _columnName;
            }
            set {
                SetProperty (ref _columnName, value);
            }
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName {
            get {
                return _displayName;
            }
            set {
                SetProperty (ref _displayName, value);
            }
        }

        [PrimaryKey]
        public int Id {
            get {
                return _id;
            }
            set {
                SetProperty (ref _id, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the list, e.g. work order list, requests for a work order, etc.
        /// The intended use is to identify the type of list and to display the appropriate list grouping
        /// column.
        /// </summary>
        /// <value>The type of the list.</value>
        public int ListType {
            get {
                return _listType;
            }
            set {
                SetProperty (ref _listType, value);
            }
        }

        /// <summary>
        /// Gets or sets the sequence sort indicator.
        /// </summary>
        /// <value>The sort sequence.</value>
        public int SeqNr {
            get {
                return _seqNr;
            }
            set {
                SetProperty (ref _seqNr, value);
            }
        }

        /// <summary>
        /// UI state only; not stored in the table.
        /// </summary>
        [Ignore]
        public bool IsSelected {
            get {
                return _isSelected;
            }
            set {
                SetProperty (ref _isSelected, value);
            }
        }

        public int UserProfileConnectionId {
            get {
                return _userProfileConnectionId;
            }
            set {
                SetProperty (ref _userProfileConnectionId, value);
            }
        }

        #endregion

        /// <summary>
        /// Sequence numbers start at 1.
        /// </summary>
        private void ApplyDefaults () {
            this.SeqNr = 1;
        }
    }
}
