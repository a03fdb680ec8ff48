/*
 * Holds a single bindable flag, CanChange, that starts out true and is updated through
 * SetProperty.
 */
using VelnoVel.Mobile.Core.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public class UserProfileConnectionStateRules :
        BindableObject
    {
        #region Fields ********************************************************

        bool _canChange;

        #endregion

        #region Constructors **************************************************

        public UserProfileConnectionStateRules()
        {
            // The field is set directly, so a new rules object allows changes until a caller sets
            // CanChange to false.
            _canChange = true;
        }

        #endregion

        #region Properties ****************************************************

        public bool CanChange
        {
            get => _canChange;
            set => SetProperty(ref _canChange, value);
        }

        #endregion
    }
}
