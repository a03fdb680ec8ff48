/*
 * Registers the Android implementations of device, view and notification services in the
 * dependency container when the module is loaded. Most services are bound from an interface to a
 * concrete type, either as a singleton or with plain Register. The exception is UserInteraction:
 * one object is built here and bound under five interfaces.
 */
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Notifications.Progress;
using VelnoVel.Mobile.Core.Notifications.Snacks;
using VelnoVel.Mobile.Core.Notifications.Toasts;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core
{
    public class IoCAppPlatformModule : IoCModuleBase
    {
        protected override void Load(IDependencyContainerBuilder builder)
        {
            builder.RegisterSingleton<IDeviceCapabilities, DeviceCapabilities>();
            builder.RegisterSingleton<IVibrationDevice, VibrationDevice>();
            builder.Register<ISoundRecord, SoundRecord>();
            builder.RegisterSingleton<IMxpAppReviewer, MxpAppReviewer>();

            builder.RegisterSingleton<IMxpActivityResultHandler, MxpActivityResultHandler>();
            builder.RegisterSingleton<IMxpViewModelCache, MxpViewModelCache>();
            builder.RegisterSingleton<IMxpFragmentHost, MxpFragmentHost>();

            // Creating the instance here, rather than letting the container build it, makes
            // IUserInteraction and the four dialog-listener interfaces all resolve to this same
            // object, so any state it holds is shared whichever interface a caller asks for.
            var userInteraction = new UserInteraction();
            builder.RegisterSingletonInstance<IUserInteraction>(userInteraction);
            builder.RegisterSingletonInstance<IAlertDialogListener>(userInteraction);
            builder.RegisterSingletonInstance<IConfirmationDialogListener>(userInteraction);
            builder.RegisterSingletonInstance<IInputDialogListener>(userInteraction);
            builder.RegisterSingletonInstance<ISingleOptionPromptDialogListener>(userInteraction);
            builder.Register<IToastNotificationPresenter<ToastNotification>, ToastNotificationPresenter>();
            builder.Register<ISnackNotificationPresenter, SnackNotificationPresenter>();
            builder.Register<IProgressNotificationPresenter, ProgressNotificationPresenter>();
        }
    }
}
