/*
 * Maps the app's service interfaces to their Android-side implementations on a dependency
 * container builder. Load takes the builder and pairs each interface with one implementing type,
 * or with an existing instance for the theme. The registrations are grouped into navigation and
 * sync, custom picker controls, theme, plugins, PDF rendering, validators, device and links.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Links;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager.Device;
using VelnoVel.Mobile.WorkManager.Links;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Pdf;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.Tasks;
using VelnoVel.Mobile.WorkManager.Theme;
using VelnoVel.Mobile.WorkManager.Validators;

namespace VelnoVel.Mobile.WorkManager
{
    internal class IoCAppModule : IoCModuleBase
    {
        protected override void Load(IDependencyContainerBuilder builder)
        {
            //*********************************************************
            // App Specific Registrations
            //*********************************************************
            builder.Register<IMxpAppStart, AppStart>();

            // Navigation, sync and notifier services use RegisterSingleton, while AppStart above
            // uses plain Register.
            builder.RegisterSingleton<IAppNavigationService, AndroidAppNavigationService>();
            builder.RegisterSingleton<IBackgroundSyncManager, BackgroundSyncManager>();
            builder.RegisterSingleton<ISyncNotifier, SyncNotifier>();

            // Custom controls
            builder.RegisterSingleton<IMxpDateTimePickerListener, MxpDateTimePickerDialogInterface>();
            builder.RegisterSingleton<IMxpDurationPickerListener, MxpDurationPickerDialogInterface>();

            // Themes
            builder.RegisterSingletonInstance<IAppTheme>(AppTheme.Instance);

            // Plugins
            builder.Register<ILocationPresenter, LocationPresenter>();
            builder.Register<IPhotoPickerTask, PhotoPicker>();

            // PDF rendering
            builder.Register<IPdfTemplateListRenderer<WorkTask>, PdfWorkTaskTemplateRenderer>();
            // The generic renderer interface is closed over WorkTask and WorkTaskSpare separately,
            // so each item type resolves to its own template renderer.
            builder.Register<IPdfTemplateListRenderer<WorkTaskSpare>, PdfWorkTaskSpareTemplateRenderer>();
            // The combined work order renderer has its own non-generic interface rather than
            // another IPdfTemplateListRenderer type argument.
            builder.Register<IPdfWorkOrderWithDetailsRenderer, PdfWorkOrderWithDetailsRenderer>();

            // Validators
            builder.Register<ISupportedApplicationsValidator, SupportedApplicationsValidator>();

            // Device
            builder.RegisterSingleton<ISupportedApplicationFileViewer, SupportedApplicationFileViewer>();

            // Links
            builder.Register<IMxpAppLinkFactory, AppLinkFactory>();
        }
    }
}
