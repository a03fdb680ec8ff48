using System;
using System.ComponentModel;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Navigation;

namespace VelnoVel.Mobile.Core.ViewModels
{
    /// <summary>
    /// A view model's life: Initialise with the navigation parameters, LoadState with saved state (if any),
    /// SubscribeEvents, StartAsync; SaveState and UnsubscribeEvents when the view goes away; Close to navigate back.
    /// </summary>
    public interface IMxpViewModel : INotifyPropertyChanged, IDisposable
    {
        void Initialise(IMxpBundle parameters);

        void LoadState(IMxpBundle state);

        void SaveState(IMxpBundle state);

        Task StartAsync();

        void SubscribeEvents();

        void UnsubscribeEvents();

        void Close();
    }

    /// <summary>
    /// Creates view models for views.
    /// </summary>
    public interface IMxpViewModelLoader
    {
        IMxpViewModel LoadViewModel(Type viewModelType, IMxpBundle parameters, IMxpBundle savedState);
    }

    public interface IMxpViewModelErrorBar
    {
    }

    public interface IListViewModelErrorBar
    {
    }

    public interface IMxpViewModelVisibility
    {
    }

    /// <summary>
    /// A list whose items can be selected.
    /// </summary>
    public interface IMxpViewModelSelection
    {
        SelectionState SelectionState { get; }

        int SelectionCount { get; }
    }

    /// <summary>
    /// A list item that can be selected, identified by its Id.
    /// </summary>
    public interface ISelectable
    {
        long Id { get; }

        bool IsSelected { get; set; }
    }

    /// <summary>
    /// None: items are tapped to open them. Multiple: items are tapped to select them.
    /// </summary>
    public enum SelectionState
    {
        None,
        Multiple
    }

    /// <summary>
    /// A progress indicator that is shown until it is dismissed or disposed.
    /// </summary>
    public interface IMxpViewProgressUpdate : IDisposable
    {
        void Dismiss();
    }

    public enum AlertSeverity
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// The buttons of a confirmation.
    /// </summary>
    public enum ConfirmationButton
    {
        YesNo,
        OkCancel
    }

    /// <summary>
    /// The button the user chose in a confirmation.
    /// </summary>
    public enum ConfirmationButtonResult
    {
        Yes,
        No,
        Ok,
        Cancel
    }
}
