/*
 * Fills the container with the shared core services when the module is loaded. Platform services,
 * the device, the resource loader registry, the text provider, the navigation mapper and service,
 * the view-model loader and the notification service are singletons. The delayer, the navigation
 * serializer and every presenter get a new instance on each resolve.
 */
using MvvmCross.Localization;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Notifications.Alerts;
using VelnoVel.Mobile.Core.Notifications.Confirmations;
using VelnoVel.Mobile.Core.Notifications.Input;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Resources;
using VelnoVel.Mobile.Core.Threading;
using VelnoVel.Mobile.Core.ViewModels;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Portable registrations every app needs: platform and device access, navigation, notifications and their
	/// presenters, text lookup. The platform head adds what they rest on (dispatcher, settings store, file system,
	/// device parts, user interaction, view presenter).
	/// </summary>
	public class IoCCoreModule : IoCModuleBase
	{
		protected override void Load(IDependencyContainerBuilder builder)
		{
			// IocContainer lets a later registration of a service win over an earlier one, so a
			// module loaded after this one, or a late registration, can replace any service set
			// here.
			builder.RegisterSingleton<IPlatformServices, PlatformServices>();
			builder.RegisterSingleton<IDevice, MxpDevice>();
			builder.RegisterSingleton<IResourceLoaderRegistry, ResourceLoaderRegistry>();
			builder.RegisterSingleton<IMvxTextProvider, MvxTextProviderAdapter>();
			builder.Register<IAsyncDelayer, AsyncDelayer>();

			builder.Register<INavigationSerializer, NavigationSerializer>();
			builder.RegisterSingleton<INavigationMapper, NavigationMapper>();
			builder.RegisterSingleton<INavigationService, NavigationService>();
			builder.RegisterSingleton<IMxpViewModelLoader, MxpViewModelLoader>();

			builder.RegisterSingleton<INotificationService, NotificationService>();
			// Each confirmation and prompt kind is registered under its own closed generic
			// interface, so resolving the presenter for YesNoConfirmation never yields the
			// OkCancel one.
			builder.Register<INotificationPresenter<Alert>, AlertPresenter>();
			builder.Register<ISingleOptionPromptPresenter, SingleOptionPromptPresenter>();
			builder.Register<IConfirmationPresenter<OkCancelConfirmation>, OkCancelConfirmationPresenter>();
			builder.Register<IConfirmationPresenter<YesNoConfirmation>, YesNoConfirmationPresenter>();
			builder.Register<IConfirmationPresenter<YesNoCancelConfirmation>, YesNoCancelConfirmationPresenter>();
			builder.Register<IInputPromptPresenter<InputPrompt>, InputPromptPresenter>();
		}
	}
}
