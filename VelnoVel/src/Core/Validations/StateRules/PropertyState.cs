/*
 * Four boolean flags for one property (applicable, read-only, required, visible). Each setter
 * passes its field, the new value and its own property name to SetValue from StatePropertyBag.
 */
namespace VelnoVel.Core.Validations.StateRules
{
    public class PropertyState : StatePropertyBag
    {
        #region Properties
        /// <summary>
        /// All four flags start false, unlike the permissions on ModelState, which start true.
        /// </summary>
        private bool _isApplicable;
        private bool _isReadOnly;
        private bool _isRequired;
        private bool _isVisible;

        public bool IsApplicable
        {
            get { return _isApplicable; }
            set { this.SetValue(ref _isApplicable, value, "IsApplicable"); }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { this.SetValue(ref _isReadOnly, value, "IsReadOnly"); }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set { this.SetValue(ref _isRequired, value, "IsRequired"); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { this.SetValue(ref _isVisible, value, "IsVisible"); }
        }
        #endregion
    }
}
