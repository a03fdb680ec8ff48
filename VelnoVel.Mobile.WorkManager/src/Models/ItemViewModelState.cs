/*
 * Base state for an item in a grouped list: a fixed group key plus selection and visibility flags
 * that subclasses build on.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.Models {
    public abstract class ItemViewModelState : BindableObject {

        #region variables

        /// <summary>
        /// Protected, so subclasses can change visibility without going through the IsVisible
        /// setter and SetProperty.
        /// </summary>
        protected bool _isVisible;

        private string _groupKey;
        private bool _isSelected;

        #endregion

        /// <summary>
        /// Items start visible; GroupKey has a private setter, so the key passed here stays for the
        /// object's lifetime.
        /// </summary>
        protected ItemViewModelState (string groupKey) {
            this.GroupKey = groupKey;
            this.IsVisible = true;
        }

        #region accessors

        public string GroupKey {
            get {
                return _groupKey;
            }
            private set {
                SetProperty (ref _groupKey, value);
            }
        }

        public bool IsSelected {
            get {
                return _isSelected;
            }
            set {
                SetProperty (ref _isSelected, value);
            }
        }

        public bool IsVisible {
            get {
                return _isVisible;
            }
            set {
                SetProperty (ref _isVisible, value);
            }
        }

        #endregion
    }
}
