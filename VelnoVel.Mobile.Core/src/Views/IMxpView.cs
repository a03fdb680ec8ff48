using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core.Views
{
    /// <summary>
    /// A screen or part of one, bound to a view model.
    /// </summary>
    public interface IMxpView
    {
        object DataContext { get; set; }

        IMxpViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// Shows and closes views for navigation requests and passes presentation hints to the views.
    /// </summary>
    public interface IMxpViewPresenter
    {
        /// <summary>
        /// Returns false when no view could be shown for the request.
        /// </summary>
        bool Show(NavigationRequest request);

        bool Close(GoBackNavigationRequest request);

        void ChangePresentation(IMxpPresentationHint hint);
    }

    /// <summary>
    /// A request from a view model to the views showing it, such as hiding the keyboard.
    /// </summary>
    public interface IMxpPresentationHint
    {
        IMxpViewModel ViewModel { get; }
    }
}
