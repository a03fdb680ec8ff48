/*
 * Sets up the Android app when it starts by overriding hooks of the base bootstrapper.
 * ConfigureContainer loads two IoC modules on top of the base registrations. ConfigureNavigation
 * links each view model to an Android activity or fragment under a string presentation ID. The
 * factory methods create the app object, the insights service, the logger and the resource loader.
 * Plugins get settings matched by exact plugin type, and any type without its own branch falls
 * back to the base class.
 */
using Android.Content;

using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Plugins;
using VelnoVel.Mobile.Plugins.Barcode;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.Plugins.SignaturePad;
using VelnoVel.Mobile.Plugins.Storage;
using VelnoVel.Mobile.WorkManager.Plugins;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using VelnoVel.Mobile.WorkManager.Views;
using System;
using System.Drawing;

namespace VelnoVel.Mobile.WorkManager
{
	// MxPlatform: Application Bootstrapper

	public class AppBootstrapper : MxpAppBootstrapper
	{
		/// <summary>
		/// The Android context is passed to the base class unchanged; this class keeps no state of
		/// its own.
		/// </summary>
		public AppBootstrapper(Context context) : base(context) { }

		protected override void ConfigureContainer()
		{
			// The base registrations run first, and then the shared module loads before the
			// app-specific module.
			base.ConfigureContainer();

			Mxp.IoC.LoadModule<IoCSharedModule>();
			Mxp.IoC.LoadModule<IoCAppModule>();
		}

		/// <summary>
		/// Application Tag to identify events that are happening in the application.
		/// Useful when troubleshooting and need to identify events
		/// that are coming only from this app - and not other the other apps in the system.
		/// </summary>
		public override string ApplicationTag
		{
			get
			{
				// CreateInsights and CreateLogger both use this value to label their output, so
				// changing it changes how both identify this app.
				return "WorkManager";
			}
		}

		// MxPlatform: Navigation
		/// <summary>
		/// Maps Navigation Presentation or Navigation Controller Actions 
		/// such as Actions in a Controller, 'Screens' in JavaScript/Angular
		/// </summary>
		protected override void ConfigureNavigation(INavigationMapper mapper) 
		{
			// WorkManager- MAIN VIEW:
			//  ViewModel ==> Presentation ID
			//       >============================> Activity/Fragment / View Controller That Supports ViewModel
			//       <============================<  <------------------> <-----> Maps into your app as the presentation
			//         MvxViewModel                   MainActivity           (GUI)
			mapper
				.AddMapping<MainViewModel, MainActivity>("WorkOrderCollectionStartup")
				.AddMapping<MainViewModel, MainActivity>("UserProfileViewStartup")
				.AddMapping<MainViewModel, MainActivity>("UserProfileConnectionStartup")
				.AddMapping<MainViewModel, MainActivity>("UserProfileLoginStartup")
				.AddMapping<SettingsViewModel, SettingsFragment>("SettingsView")
				.AddMapping<SharedDocumentsViewModel, SharedDocumentsFragment>("SharedDocuments")
				.AddMapping<HelpViewModel, HelpFragment>("HelpView")
				.AddMapping<HelpViewModel, HelpPageFragment>("HelpViewPage")
				.AddMapping<UserProfileViewModel, UserProfileFragment>("UserProfileView")
				.AddMapping<UserProfileConnectionListViewModel, UserProfileConnectionListFragment>("UserProfileConnectionListView")
				.AddMapping<UserProfileConnectionViewModel, UserProfileConnectionFragment>("UserProfileConnection")
				.AddMapping<LoginViewModel, LoginFragment>("UserProfileLogin")
				.AddMapping<WorkOrderCollectionViewModel, WorkOrdersCollectionFragment>("WorkOrderCollection")
				.AddMapping<SortingGroupingViewModel, SortingGroupingDialogFragment>("SortingGroupingView")
				.AddMapping<DetailsViewModel, DetailsFragment>("DetailsView")
				.AddMapping<DetailsViewModel, WorkOrderDetailsFragment>("WorkOrder_DetailsTab")
				.AddMapping<AssetPathViewModel, AssetPathFragment>("AssetPath")
				.AddMapping<AssetScanViewModel, AssetScanFragment>("AssetScanView")
				.AddMapping<BarcodeScanViewModel, BarcodeScanFragment>("BarcodeScanView")
				.AddMapping<WorkOrderFeedbackViewModel, WorkOrderFeedbackFragment>("WorkOrder_FeedbackTab")
				.AddMapping<TasksDetailViewModel, WorkOrderTasksDetailsFragment>("ViewTask")
				.AddMapping<LabourDetailViewModel, WorkOrderLabourDetailsFragment>("ViewLabourDetails")
				.AddMapping<LabourDetailViewModel, WorkOrderLabourDetailsFragment>("AddLabourDetails")
				.AddMapping<LabourStaffLookupViewModel, LabourStaffLookupFragment>("LabourStaffLookup")
				.AddMapping<SharedDocumentsLookupViewModel, SharedDocumentsLookupFragment>("ViewSharedDocumentsLookup")
				.AddMapping<SparesViewModel, SparesFragment>("ViewSpares")
				.AddMapping<SpareDetailViewModel, SpareDetailsFragment>("ViewSpare")
				.AddMapping<WorkOrderErrorsViewModel, WorkOrderErrorsDialogFragment>("WorkOrderErrors")
				.AddMapping<FailureAnalysisViewModel, FailureAnalysisFragment>("ViewFailureAnalysis")
				.AddMapping<SoundRecordViewModel, SoundRecordFragment>("SoundRecordView")
				.AddMapping<AssetComponentInfoViewModel, AssetComponentInfoFragment>("ViewAssetComponentInfo")
				.AddMapping<MandatoryDocumentsViewModel, MandatoryDocumentsFragment>("ViewMandatoryDocuments")
				.AddMapping<WorkOrderDowntimesViewModel, WorkOrderDowntimesFragment>("ViewWorkOrderDowntimes")
				.AddMapping<WorkOrderDowntimeDetailViewModel, WorkOrderDowntimeDetailsFragment>("AddWorkOrderDowntime")
				.AddMapping<WorkOrderDowntimeDetailViewModel, WorkOrderDowntimeDetailsFragment>("ViewWorkOrderDowntime")
				.AddMapping<ContactDetailsViewModel, WorkOrderContactsFragment>("ContactDetails")
				.AddMapping<ContactDetailsViewModel, WorkOrderContactsFragment>("WorkOrderContacts")
				.AddMapping<ContactDetailsViewModel, Contacts1Fragment>("Contacts1")
				.AddMapping<ContactDetailsViewModel, Contacts2Fragment>("Contacts2")
				.AddMapping<WorkOrderCreateViewModel, WorkOrderCreateFragment>("WorkOrderCreate")
				.AddMapping<SignOffViewModel, SignOffFragment>("SignOffView")
				.AddMapping<StockItemWizardViewModel, StockItemWizardFragment>("StockItemWizard")
				.AddMapping<CodedNonStockItemWizardViewModel, CodedNonStockItemWizardFragment>("CodedNonStockItemWizard")
				.AddMapping<DirectPurchaseItemWizardViewModel, DirectPurchaseItemWizardFragment>("DirectPurchaseItemWizard")
				.AddMapping<AssetLookupViewModel, AssetLookupFragment>("AssetLookup")
				.AddMapping<AssetLookupSearchViewModel, AssetLookupSearchFragment>("AssetLookupSearch")
				.AddMapping<FailureTypeLookupViewModel, FailureTypeLookupFragment>("FailureTypeListLookup")
				.AddMapping<FailureLookupViewModel, FailureLookupFragment>("FailureListLookup")
				.AddMapping<TypeOfWorkLookupViewModel, TypeOfWorkLookupFragment>("TypeOfWorkListLookup")
				.AddMapping<RootCauseLookupViewModel, RootCauseLookupFragment>("RootCauseListLookup")
				.AddMapping<RepairTypeLookupViewModel, RepairTypeLookupFragment>("RepairTypeListLookup")
				.AddMapping<AssetComponentLookupViewModel, AssetComponentLookupFragment>("AssetComponentListLookup")
				.AddMapping<WarehouseLookupViewModel, WarehouseLookupFragment>("WarehouseListLookup")
				.AddMapping<StockItemLookupViewModel, StockItemLookupFragment>("StockItemListLookup")
				.AddMapping<CodedNonStockItemLookupViewModel, CodedNonStockItemLookupFragment>("CodedNonStockItemListLookup")
				.AddMapping<SupplierLookupViewModel, SupplierLookupFragment>("SupplierListLookup")
				.AddMapping<UnitOfMeasurementLookupViewModel, UnitOfMeasurementLookupFragment>("UnitOfMeasurementListLookup")
				.AddMapping<TimeLossReasonLookupViewModel, TimeLossReasonLookupFragment>("TimeLossReasonLookup")
				.AddMapping<StaffMemberLookupViewModel, StaffMemberLookupFragment>("StaffMemberListLookup");

			// The app's mappings are added before the base mappings. Several presentation IDs
			// share one view model, so the ID, not the type, chooses the screen. For example, the
			// four startup IDs all resolve to MainViewModel with MainActivity.
			// LabourDetailViewModel serves both ViewLabourDetails and AddLabourDetails.
			// DetailsViewModel appears twice, with DetailsFragment and WorkOrderDetailsFragment.
			base.ConfigureNavigation(mapper);
		}

		// MxPlatform: Application Instantiation

		protected override IMxpApp CreateApp()
		{
			// The settings object reads and writes through the platform settings store, and the
			// Android moniker tells the shared app which platform it is running on.
			return new WorkManager.App(new AppSettings(Mxp.Platform.SettingsStore), new MxpAppUpdater(), PlatformMoniker.Android);
		}

		// MxPlatform: Analytics and Error Reporting Initialization

		protected override IMxpInsights CreateInsights()
		{
			// Insights is started here with a platform object built from the application tag.
			var insights = new MxpInsights();
			insights.Start(AndroidApp.CreateInsightsPlatform(ApplicationTag));
			// The caller gets an instance that has already been started.
			return insights;
		}

		// MxPlatform: Logging Initialization
		/// <summary>
		/// Initialize Platform Specific Logging System 
		/// </summary>

		protected override ILogger CreateLogger()
		{
			// The global log provider has to be set before GetLogger is called, because GetLogger
			// draws its logger from whichever provider is current. The provider is keyed by the
			// application tag and set to the Info level.
			LogProvider.SetCurrentLogProvider(PlatformLogProvider.GetInstance(ApplicationTag, LogLevel.Info, false, true, null));

			// The logger is named "Work Manager", with a space, which is separate from the
			// application tag "WorkManager" given to the provider.
			return LogProvider.GetLogger("Work Manager");
		}

		// MxPlatform: Platform Specific Resource Loader Initialization
		/// <summary>
		/// Create Platform Specific Resource Loader Setup
		/// </summary>

		protected override IResourceLoader CreateResourceLoader()
		{
			// Resource lookups are wrapped around the AppResources resource manager, so strings
			// come from the app's localized resources.
			return new ResourceLoaderAdapter(VelnoVel.Mobile.WorkManager.Resources.AppResources.ResourceManager);
		}

		// MxPlatform: Load Platform Specific Plugins
		/// <summary>
		/// Provides the configuration for the platform specific plugins
		/// </summary>

		protected override IMxpPluginConfiguration LoadPluginConfiguration(Type plugin)
        {
			// Each check compares Type objects for exact equality, so a subclass of a listed
			// plugin type will not match and falls through to the base configuration.
			if (plugin == typeof(SignaturePadPlugin))
            {
				var configuration = SignaturePadConfiguration.Default;
				// The window background colour comes from the current theme as a packed ARGB
				// integer. Color.FromArgb unpacks it, so 0xFFFFFFFF becomes opaque white, and the
				// pad matches the window behind it.
				var colorInt = ControlExtensions.GetThemeWindowBackgroundColor(ApplicationContext);
                configuration.BackgroundColor = Color.FromArgb(colorInt);
                return configuration;
			}

			if (plugin == typeof(NetworkPluginLoader))
            {
				// The network plugin uses its default configuration with no changes.
				return NetworkPluginConfiguration.Default;
            }

			if (plugin == typeof(BarcodePluginLoader))
			{
				var configuration = BarcodePluginConfiguration.Default;
				// The labels above and below the scan area come from localized resources, so they
				// follow the device language.
				configuration.BottomText = AppResources.LabelScanBottom;
				configuration.TopText = AppResources.LabelScanTop;
				// Inverted scanning is turned on and Code 39 extended mode is turned off. Every
				// other barcode setting keeps its default value.
				configuration.TryInverted = true;
				configuration.UseCode39ExtendedMode = false;
				return configuration;
			}

			// Any plugin type that none of the checks above match gets whatever configuration the
			// base bootstrapper provides.
			return base.LoadPluginConfiguration(plugin);
		}

		protected override void LoadPlugins(IMxpPluginManager pluginManager)
		{
			// Ten plugin loaders are loaded in this order. NetworkPluginLoader and
			// BarcodePluginLoader are the only types here that match the type checks in
			// LoadPluginConfiguration.
			pluginManager.LoadPlugin<StoragePluginLoader>();
			pluginManager.LoadPlugin<NetworkPluginLoader>();
			pluginManager.LoadPlugin<AuthPluginLoader>();
			pluginManager.LoadPlugin<SignaturePadPluginLoader>();
			pluginManager.LoadPlugin<PdfPluginLoader>();
			pluginManager.LoadPlugin<MessagingPluginLoader>();
			pluginManager.LoadPlugin<ExternalMapsPluginLoader>();
			pluginManager.LoadPlugin<MediaPluginLoader>();
			pluginManager.LoadPlugin<LocationPluginLoader>();
			pluginManager.LoadPlugin<BarcodePluginLoader>();
		}
	}
}
