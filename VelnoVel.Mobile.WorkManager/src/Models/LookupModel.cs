/*
 * Lookup row for display with a nullable Id, code, description and a HasChildren flag; unlike the
 * Lookup* records, it implements no ILookupModel and has no server id.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public class LookupModel : Entity {

        #region variables

        private string _code;
        private string _description;
        /// <summary>
        /// A plain flag stored through SetProperty; nothing here computes it, so whoever builds the
        /// row has to set it to show that child items exist.
        /// </summary>
        private bool _hasChildren;
        private int? _id;
        #endregion

        #region accessors

        public int? Id {
            get {
                return _id;
            }
            set {
                SetProperty (ref _id, value);
            }
        }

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

        public bool HasChildren {
            get {
                return _hasChildren;
            }
            set {
                SetProperty (ref _hasChildren, value);
            }
        }

        #endregion
    }
}
