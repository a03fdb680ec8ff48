namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// Change-notifying bag of record permissions. Insert, update and delete default to allowed;
    /// CanChangeIsActive defaults to false and the messages to null.
    /// </summary>
    public class ModelState : StatePropertyBag
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelState"/> class.
        /// </summary>
        public ModelState()
        {
        }

        #endregion

        #region Properties
        private bool _canChangeIsActive;
        private string _canUpdateMessage;
        private string _canDeleteMessage;
        private string _canInsertMessage;
        private bool _canDelete = true;
        private bool _canInsert = true;
        private bool _canUpdate = true;

        public string CanUpdateMessage
        {
            get { return _canUpdateMessage; }
            set { this.SetValue(ref _canUpdateMessage, value, "CanUpdateMessage"); }
        }

        public string CanDeleteMessage
        {
            get { return _canDeleteMessage; }
            set { this.SetValue(ref _canDeleteMessage, value, "CanDeleteMessage"); }
        }

        public string CanInsertMessage
        {
            get { return _canInsertMessage; }
            set { this.SetValue(ref _canInsertMessage, value, "CanInsertMessage"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can be deleted.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can be deleted; otherwise, <c>false</c>.
        /// </value>
        public bool CanDelete
        {
            get { return _canDelete; }
            set { this.SetValue(ref _canDelete, value, "CanDelete"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can insert.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can insert; otherwise, <c>false</c>.
        /// </value>
        public bool CanInsert
        {
            get { return _canInsert; }
            set { this.SetValue(ref _canInsert, value, "CanInsert"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is modifyable.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is modifyable; otherwise, <c>false</c>.
        /// </value>
        public bool CanUpdate
        {
            get { return _canUpdate; }
            set { this.SetValue(ref _canUpdate, value, "CanUpdate"); }
        }

        public bool CanChangeIsActive
        {
            get { return _canChangeIsActive; }
            set { this.SetValue(ref _canChangeIsActive, value, "CanChangeIsActive"); }
        }
        #endregion
    }
}
