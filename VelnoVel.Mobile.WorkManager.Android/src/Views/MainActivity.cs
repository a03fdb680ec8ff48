/*
 * Acts as the app's single navigation shell: it registers each fragment and view-model pair into
 * one detail container (wizard steps and detail tabs go into a child tab container), shows the
 * startup fragment chosen by the main view model's StartupView, and gives the current fragment the
 * first chance to handle back, up and the Back key. As the user-profile, connection and login
 * fragments close, StartupView moves one step along that onboarding sequence. The navigation
 * drawer is locked or unlocked each time fragments show, close or the activity resumes. Drawer
 * menu picks run commands on the main view model. The stored fragment infos read by OnCreate,
 * OnFragmentClosed and RefreshDrawerIndicator are assigned only by the registration methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.ViewModels;
using static VelnoVel.Mobile.Core.Views.Fragments.MxpFragmentInfoExtensions;

namespace VelnoVel.Mobile.WorkManager.Views
{
    /// <summary>
    /// Main activity.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTask, Name="velnovel.mobile.workmanager.views.MainActivity")]
    public class MainActivity : MxpFragmentActivity, IMxpDrawerView
    {
        #region Constants

        /// <summary>
        /// Container that every top-level fragment is registered into and that CurrentFragment
        /// searches, so both must keep using this same id.
        /// </summary>
        private const int DETAIL_LAYOUT_ID = Resource.Id.MainDetailLayout;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes the main layout to the base activity; both constructors call Initialize so Drawer
        /// exists however the instance is created.
        /// </summary>
        public MainActivity() 
            : base(Resource.Layout.MainLayout)
        {
            Initialize();
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when wrapping an existing Java instance; it needs
        /// the same drawer setup as the default constructor.
        /// </summary>
        public MainActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
            Initialize();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Assigned in RegisterDrawerFragments and compared by reference in OnFragmentClosed and
        /// RefreshDrawerIndicator.
        /// </summary>
        public IMxpFragmentInfo UserProfileFragmentInfo { get; set; }

        public override int? ToolbarId => Resource.Id.MainToolbar;

        #endregion

        #region Public methods

        #region IMxpDrawerView

        /// <summary>
        /// Runs the view-model command for the four known menu ids and closes the drawer only for
        /// them; the return value tells the caller whether the item was handled. Example: menu_help
        /// runs ShowHelpCommand, sets the Help title, closes the drawer and returns true; any other
        /// id sets a null title, leaves the drawer open and returns false.
        /// </summary>
        public bool DrawerItemSelected(int itemId)
        {
            var title = GetDrawerItemTitle(itemId);

            var accepted = false;

            switch (itemId)
            {
                case Resource.Id.menu_settings:
                    MainViewModel.ShowSettingsCommand.Execute();
                    accepted = true;
                    break;
                case Resource.Id.menu_connections:
                    MainViewModel.ShowUserProfileConnectionsCommand.Execute();
                    accepted = true;
                    break;
                case Resource.Id.menu_shared_documents:
                    MainViewModel.ShowSharedDocumentsCommand.Execute();
                    accepted = true;
                    break;
                case Resource.Id.menu_help:
                    MainViewModel.ShowHelpCommand.Execute();
                    accepted = true;
                    break;
            }

            // Done for every id, so an unrecognised id sets the title GetDrawerItemTitle returns
            // for it, which is null.
            this.SetToolBarTitle(title);

            if (accepted)
            {
                Drawer?.CloseDrawer();
            }

            return accepted;
        }

        /// <summary>
        /// Maps the same four ids handled in DrawerItemSelected to localized titles and returns
        /// null for any other id; a new menu item needs a case in both switches.
        /// </summary>
        public string GetDrawerItemTitle(int itemId)
        {
            switch (itemId)
            {
                case Resource.Id.menu_settings:
                    return AppResources.EnumDrawerActionsSettings;
                case Resource.Id.menu_connections:
                    return AppResources.EnumDrawerActionsConnections;
                case Resource.Id.menu_shared_documents:
                    return AppResources.EnumDrawerActionsSharedDocuments;
                case Resource.Id.menu_help:
                    return AppResources.EnumDrawerActionsHelp;
                default:
                    return null;
            }
        }

        #endregion

        #endregion

        #region Protected methods

        /// <summary>
        /// Back is consumed by the current fragment if it can; only when it isn't, including when
        /// no fragment is found, does the default activity behaviour run.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!HandleBackNavigation())
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Advances the onboarding step only when the closed fragment is the one for the current
        /// step: UserProfile, then UserProfileConnection, then UserProfileLogin, then
        /// WorkOrderCollection. For example, closing the login fragment while StartupView is still
        /// UserProfile changes nothing.
        /// </summary>
        public override void OnFragmentClosed(IMxpFragmentInfo fragmentInfo)
        {
            base.OnFragmentClosed(fragmentInfo);
            
            // Moving through the login/connection process
            if (fragmentInfo == UserProfileFragmentInfo   && MainViewModel.StartupView == StartupView.UserProfile)
            {
                MainViewModel.StartupView = StartupView.UserProfileConnection;
            }
            else if (fragmentInfo == UserProfileConnectionFragmentInfo && MainViewModel.StartupView == StartupView.UserProfileConnection)
            {
                MainViewModel.StartupView = StartupView.UserProfileLogin;
            }
            else if (fragmentInfo == UserProfileLoginFragmentInfo && MainViewModel.StartupView == StartupView.UserProfileLogin)
            {
                MainViewModel.StartupView = StartupView.WorkOrderCollection;
            }

            // Called after StartupView may have changed, so the drawer lock reflects the new step.
            RefreshDrawerIndicator();
        }

        /// <summary>
        /// Slide animations in the enter, exit, pop-enter and pop-exit order: new fragments come in
        /// from the right and, on going back, the previous one comes in from the left.
        /// </summary>
        public override void OnFragmentCreateStarting(IMxpFragmentInfo fragmentInfo, FragmentTransaction ft)
        {
            base.OnFragmentCreateStarting(fragmentInfo, ft);

            ft.SetCustomAnimations(Resource.Animation.mxp_slide_in_right, Resource.Animation.mxp_slide_out_left,
                Resource.Animation.mxp_slide_in_left, Resource.Animation.mxp_slide_out_right);
        }

        /// <summary>
        /// Keeps the flags computed by the base class and only adds one; on tablet layouts the
        /// AssetPath fragment is removed without saving its state.
        /// </summary>
        public override NavigationFlags OnFragmentNavigating(IMxpFragmentInfo fragmentInfo, NavigationRequest request, NavigationMapEntry mapEntry)
        {
            var navigationFlags = base.OnFragmentNavigating(fragmentInfo, request, mapEntry);

            // Force remove (and not save state) for these views on tablets
            if (IsTabletLayout && fragmentInfo.Tag == "AssetPath")
            {
                navigationFlags |= NavigationFlags.RemoveViewWithoutStateSave;
            }

            return navigationFlags;
        }

        /// <summary>
        /// Each fragment shown can change which branch RefreshDrawerIndicator takes, so it runs
        /// after the base handling.
        /// </summary>
        public override void OnFragmentShowing(IMxpFragmentInfo fragmentInfo)
        {
            base.OnFragmentShowing(fragmentInfo);
            RefreshDrawerIndicator();
        }

        /// <summary>
        /// The hardware Back key gets the same fragment-first handling as OnBackPressed; returning
        /// true marks the event consumed so the base does not act on it too.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                if (HandleBackNavigation())
                {
                    return true;
                }
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Results go to Xamarin.Essentials first so its pending permission requests complete, then
        /// to the base activity.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// A DrawerShowHint is acted on here and is still passed to the base afterwards, so base
        /// handling of hints is kept.
        /// </summary>
        protected override void OnChangePresentation(IMxpPresentationHint hint)
        {
            if (hint is DrawerShowHint drawerShowHint)
            {
                OnDrawerShowHintChange(drawerShowHint.ContextMenu);
            }

            base.OnChangePresentation(hint);
        }

        /// <summary>
        /// Builds the activity, shows the startup fragment on a fresh start, refreshes app
        /// shortcuts and sets the soft-keyboard mode.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Enables AppCompat loading of vector drawables from resources.
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

            // Each StartupView value maps to one fragment shown with Force; a value outside these
            // four shows no fragment here.
            if (savedInstanceState == null) // If re-created then fragment will be re-added automatically
            {
                if(MainViewModel.StartupView == StartupView.UserProfile)
                {
                    ShowFragment(UserProfileFragmentInfo, null, null, NavigationFlags.Force);
                }
                else if(MainViewModel.StartupView == StartupView.UserProfileConnection)
                {
                    ShowFragment(UserProfileConnectionFragmentInfo, null, null, NavigationFlags.Force);
                }
                else if(MainViewModel.StartupView == StartupView.UserProfileLogin)
                {
                    ShowFragment(UserProfileLoginFragmentInfo, null, null, NavigationFlags.Force);
                }
                else if(MainViewModel.StartupView == StartupView.WorkOrderCollection)
                {
                    ShowFragment(WorkOrderListFragmentInfo, null, null, NavigationFlags.Force);
                }
            }

            AddShortcuts();

            // this keeps the keyboard closed when changing activities but allows for tapping fields to open it
            Window.SetSoftInputMode(SoftInput.StateHidden | SoftInput.AdjustPan);
        }

        /// <summary>
        /// The toolbar up button follows the same rule as Back: the current fragment first, the
        /// base behaviour only if it declines.
        /// </summary>
        protected override void OnNavigateUpOptionItemSelected()
        {
            if (!HandleBackNavigation())
            {
                base.OnNavigateUpOptionItemSelected();
            }
        }

        /// <summary>
        /// Registers every navigable view; the drawer, work-list, detail, lookup, wizard and
        /// stock-item groups all use the same detail container for their top-level fragments.
        /// </summary>
        protected override void OnRegisterFragments(Bundle bundle)
        {
            var detailLayoutId = DETAIL_LAYOUT_ID;

            RegisterDrawerFragments(detailLayoutId);
            RegisterWorkListFragments(detailLayoutId);
            RegisterWorkOrderDetailsFragments(detailLayoutId);
            RegisterLookupFragments(detailLayoutId);
            RegisterWorkOrderCreateWizardFragments(detailLayoutId);
            RegisterSignOffWizardFragments(detailLayoutId);
            RegisterStockItemWizardsFragments(detailLayoutId);
        }

        /// <summary>
        /// Re-evaluates the drawer lock on every resume, since the shown fragment or StartupView
        /// may differ from when the activity paused.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            RefreshDrawerIndicator();
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Whatever fragment sits in the detail container; null when it is empty or holds a
        /// fragment that is not an IMxpFragment.
        /// </summary>
        private IMxpFragment CurrentFragment =>
            SupportFragmentManager.FindFragmentById(DETAIL_LAYOUT_ID) as IMxpFragment;

        /// <summary>
        /// Read from a boolean resource, so its value follows the resource set Android selects for
        /// the device configuration.
        /// </summary>
        private bool IsTabletLayout => Application.Context.Resources.GetBoolean(Resource.Boolean.is_tablet_layout);

        /// <summary>
        /// The "as" cast yields null when the bound view model is not an IMainViewModel.
        /// </summary>
        private IMainViewModel MainViewModel => ViewModel as IMainViewModel;

        #endregion

        #region Private methods

        // back button press on activity or main toolbar
        private bool HandleBackNavigation()
        {
            // Returns false when there is no current fragment, letting the callers fall back to
            // the base behaviour.
            return CurrentFragment?.OnBackPressed() ?? false;
        }

        private void Initialize()
        {
            // Binds the drawer to the drawer layout and its navigation view ids from the main
            // layout.
            Drawer = new MxpNavigationDrawer(Resource.Id.DrawerLayout, Resource.Id.MainDrawerNavView);
        }

        /// <summary>
        /// Only HideDrawer is acted on here; every other hint value leaves the drawer as it is.
        /// </summary>
        private void OnDrawerShowHintChange(DrawerShowHintEnum contextMenu)
        {
            if (contextMenu == DrawerShowHintEnum.HideDrawer)
            {
                Drawer?.CloseDrawer();
            }
        }

        /// <summary>
        /// Connection, login and work-list infos are set during registration and used for startup
        /// and drawer decisions.
        /// </summary>
        private IMxpFragmentInfo UserProfileConnectionFragmentInfo { get; set; }

        private IMxpFragmentInfo UserProfileLoginFragmentInfo { get; set; }

        private IMxpFragmentInfo WorkOrderListFragmentInfo { get; set; }

        /// <summary>
        /// Locks the drawer and hides its toolbar indicator while an onboarding fragment matching
        /// the current step is showing, unlocks it on the work-order list, and locks it but keeps
        /// the indicator on every other screen. Example: login fragment showing with StartupView
        /// UserProfileLogin gives locked and hidden; settings showing gives locked with the home
        /// button shown.
        /// </summary>
        private void RefreshDrawerIndicator()
        {
            // Falls back to the enum's default value when the view model is not available.
            var startupView = MainViewModel?.StartupView ?? default(StartupView);

            var showDrawerIndicator = true;

            // Each onboarding fragment counts only together with its own step; if StartupView has
            // already moved on, the later branches decide instead.
            if (IsFragmentShowing(UserProfileFragmentInfo) && startupView == StartupView.UserProfile ||
                IsFragmentShowing(UserProfileConnectionFragmentInfo) && startupView == StartupView.UserProfileConnection ||
                IsFragmentShowing(UserProfileLoginFragmentInfo) && startupView == StartupView.UserProfileLogin)
            {
                Drawer.LockDrawer();
                showDrawerIndicator = false;
            }
            else if (IsFragmentShowing(WorkOrderListFragmentInfo))
            {
                Drawer.UnlockDrawer();
            }
            else
            {
                Drawer.LockDrawer();
            }

            this.ShowToolBarHome(showDrawerIndicator);
        }

        /// <summary>
        /// Stores the work-order list info, which is the one screen that unlocks the drawer; the
        /// sorting dialog is registered with a literal title.
        /// </summary>
        private void RegisterWorkListFragments(int detailLayoutId)
        {
            WorkOrderListFragmentInfo = RegisterFragment<WorkOrdersCollectionFragment, WorkOrderCollectionViewModel>(detailLayoutId, "WorkOrderCollection");
            RegisterFragment<SortingGroupingDialogFragment, SortingGroupingViewModel>(detailLayoutId, "SortingGroupingView", "Sorting & Grouping");
        }

        /// <summary>
        /// Stores the three onboarding fragment infos; the help list and help page both use the
        /// HelpViewModel type.
        /// </summary>
        private void RegisterDrawerFragments(int detailLayoutId)
        {
            UserProfileFragmentInfo = RegisterFragment<UserProfileFragment, UserProfileViewModel>(detailLayoutId, "UserProfileView");
            UserProfileConnectionFragmentInfo = RegisterFragment<UserProfileConnectionFragment, UserProfileConnectionViewModel>( detailLayoutId, "UserProfileConnection");
            UserProfileLoginFragmentInfo = RegisterFragment<LoginFragment, LoginViewModel>(detailLayoutId, "UserProfileLogin");
            RegisterFragment<SettingsFragment, SettingsViewModel>(detailLayoutId, "SettingsView");
            RegisterFragment<HelpFragment, HelpViewModel>(detailLayoutId, "HelpView");
            RegisterFragment<HelpPageFragment, HelpViewModel>(detailLayoutId, "HelpViewPage");
            RegisterFragment<UserProfileConnectionListFragment, UserProfileConnectionListViewModel>(detailLayoutId, "UserProfileConnectionListView");
            RegisterFragment<SharedDocumentsFragment, SharedDocumentsViewModel>(detailLayoutId, "SharedDocuments");
        }

        /// <summary>
        /// The details screen is a parent whose five tabs go into the WorkOrder_DetailsTab
        /// container; only the Details tab passes true. Several tags reuse one fragment class, such
        /// as ContactDetails and WorkOrderContacts or the View and Add pairs for labour and
        /// downtime, so one screen serves more than one navigation tag.
        /// </summary>
        private void RegisterWorkOrderDetailsFragments(int detailLayoutId)
        {
            RegisterFragment<DetailsFragment, DetailsViewModel>(detailLayoutId, "DetailsView")
                .WithChildFragment(RegisterFragment<WorkOrderDetailsFragment, DetailsViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrder_DetailsTab",
                    AppResources.TabDetails), true)
                .WithChildFragment(RegisterFragment<WorkOrderFeedbackFragment, WorkOrderFeedbackViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrder_FeedbackTab",
                    AppResources.TabFeedback), false)
                .WithChildFragment(RegisterFragment<WorkOrderTasksFragment, TasksViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrder_TasksTab",
                    AppResources.TabTasks), false)
                .WithChildFragment(RegisterFragment<WorkOrderLabourFragment, WorkOrderLabourViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrder_LabourTab",
                    AppResources.TabLabour), false)
                .WithChildFragment(RegisterFragment<DocumentsFragment, DocumentsViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrder_DocumentsTab",
                    AppResources.TabDocuments), false);

            RegisterFragment<WorkOrderContactsFragment, ContactDetailsViewModel>(detailLayoutId, "ContactDetails");
            RegisterFragment<WorkOrderContactsFragment, ContactDetailsViewModel>(detailLayoutId, "WorkOrderContacts");
            RegisterFragment<Contacts1Fragment, ContactDetailsViewModel>(detailLayoutId, "Contacts1");
            RegisterFragment<Contacts2Fragment, ContactDetailsViewModel>(detailLayoutId, "Contacts2");
            RegisterFragment<AssetPathFragment, AssetPathViewModel>(detailLayoutId, "AssetPath");
            RegisterFragment<SharedDocumentsLookupFragment, SharedDocumentsLookupViewModel>(detailLayoutId, "ViewSharedDocumentsLookup");
            RegisterFragment<SparesFragment, SparesViewModel>(detailLayoutId, "ViewSpares");
            RegisterFragment<SpareDetailsFragment, SpareDetailViewModel>(detailLayoutId, "ViewSpare");
            RegisterFragment<LabourStaffLookupFragment, LabourStaffLookupViewModel>(detailLayoutId, "LabourStaffLookup");
            RegisterFragment<AssetScanFragment, AssetScanViewModel>(detailLayoutId, "AssetScanView");
            RegisterFragment<BarcodeScanFragment, BarcodeScanViewModel>(detailLayoutId, "BarcodeScanView");
            RegisterFragment<WorkOrderLabourDetailsFragment, LabourDetailViewModel>(detailLayoutId, "ViewLabourDetails");
            RegisterFragment<WorkOrderLabourDetailsFragment, LabourDetailViewModel>(detailLayoutId, "AddLabourDetails");
            RegisterFragment<WorkOrderTasksDetailsFragment, TasksDetailViewModel>(detailLayoutId, "ViewTask");
            RegisterFragment<WorkOrderErrorsDialogFragment, WorkOrderErrorsViewModel>(detailLayoutId, "WorkOrderErrors", AppResources.LabelErrors);
            RegisterFragment<SoundRecordFragment, SoundRecordViewModel>(detailLayoutId, "SoundRecordView");
            RegisterFragment<FailureAnalysisFragment, FailureAnalysisViewModel>(detailLayoutId, "ViewFailureAnalysis");
            RegisterFragment<AssetComponentInfoFragment, AssetComponentInfoViewModel>(detailLayoutId, "ViewAssetComponentInfo");
            RegisterFragment<MandatoryDocumentsFragment, MandatoryDocumentsViewModel>(detailLayoutId, "ViewMandatoryDocuments");
            RegisterFragment<WorkOrderDowntimesFragment, WorkOrderDowntimesViewModel>(detailLayoutId, "ViewWorkOrderDowntimes");
            RegisterFragment<WorkOrderDowntimeDetailsFragment, WorkOrderDowntimeDetailViewModel>(detailLayoutId, "ViewWorkOrderDowntime");
            RegisterFragment<WorkOrderDowntimeDetailsFragment, WorkOrderDowntimeDetailViewModel>(detailLayoutId, "AddWorkOrderDowntime");
        }

        /// <summary>
        /// Each lookup list is a top-level fragment in the detail container, reached by its own
        /// tag.
        /// </summary>
        private void RegisterLookupFragments(int detailLayoutId)
        {
            RegisterFragment<AssetLookupFragment, AssetLookupViewModel>(detailLayoutId, "AssetLookup");
            RegisterFragment<AssetLookupSearchFragment, AssetLookupSearchViewModel>(detailLayoutId, "AssetLookupSearch");
            RegisterFragment<FailureTypeLookupFragment, FailureTypeLookupViewModel>(detailLayoutId, "FailureTypeListLookup");
            RegisterFragment<FailureLookupFragment, FailureLookupViewModel>(detailLayoutId, "FailureListLookup");
            RegisterFragment<TypeOfWorkLookupFragment, TypeOfWorkLookupViewModel>(detailLayoutId, "TypeOfWorkListLookup");
            RegisterFragment<RootCauseLookupFragment, RootCauseLookupViewModel>(detailLayoutId, "RootCauseListLookup");
            RegisterFragment<RepairTypeLookupFragment, RepairTypeLookupViewModel>(detailLayoutId, "RepairTypeListLookup");
            RegisterFragment<AssetComponentLookupFragment, AssetComponentLookupViewModel>(detailLayoutId, "AssetComponentListLookup");
            RegisterFragment<WarehouseLookupFragment, WarehouseLookupViewModel>(detailLayoutId, "WarehouseListLookup");
            RegisterFragment<StockItemLookupFragment, StockItemLookupViewModel>(detailLayoutId, "StockItemListLookup");
            RegisterFragment<CodedNonStockItemLookupFragment, CodedNonStockItemLookupViewModel>(detailLayoutId, "CodedNonStockItemListLookup");
            RegisterFragment<UnitOfMeasurementLookupFragment, UnitOfMeasurementLookupViewModel>(detailLayoutId, "UnitOfMeasurementListLookup");
            RegisterFragment<SupplierLookupFragment, SupplierLookupViewModel>(detailLayoutId, "SupplierListLookup");
            RegisterFragment<TimeLossReasonLookupFragment, TimeLossReasonLookupViewModel>(detailLayoutId, "TimeLossReasonLookup");
            RegisterFragment<StaffMemberLookupFragment, StaffMemberLookupViewModel>(detailLayoutId, "StaffMemberListLookup");
        }

        /// <summary>
        /// Work-order creation wizard: the steps go into the WorkOrder_DetailsTab container and
        /// share the parent's view-model type, except the asset lookup step, which uses the
        /// AssetLookup fragment and view model and passes false.
        /// </summary>
        private void RegisterWorkOrderCreateWizardFragments(int detailLayoutId)
        {
            RegisterFragment<WorkOrderCreateFragment, WorkOrderCreateViewModel>(detailLayoutId, "WorkOrderCreate")
                .WithChildFragment(RegisterFragment<AssetLookupFragment, AssetLookupViewModel>(Resource.Id.WorkOrder_DetailsTab, "AssetLookup"), false)
                .WithChildFragment(RegisterFragment<WorkOrderWorkRequiredFragment, WorkOrderCreateViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrderCreateWorkRequired"), true)
                .WithChildFragment(RegisterFragment<WorkOrderCreateAttachPhotoFragment, WorkOrderCreateViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrderCreateAttachPhoto"), true)
                .WithChildFragment(RegisterFragment<WorkOrderCreateDoneFragment, WorkOrderCreateViewModel>(Resource.Id.WorkOrder_DetailsTab, "WorkOrderCreateDone"), true);
        }

        /// <summary>
        /// Sign-off wizard with five steps in the tab container, all using the SignOffViewModel
        /// type.
        /// </summary>
        private void RegisterSignOffWizardFragments(int detailLayoutId)
        {
            RegisterFragment<SignOffFragment, SignOffViewModel>(detailLayoutId, "SignOffView")
                .WithChildFragment(RegisterFragment<SignOffWaiverDocumentsFragment, SignOffViewModel>(Resource.Id.WorkOrder_DetailsTab, "SignOffWaiverDocuments"), true)
                .WithChildFragment(RegisterFragment<SignOffContractorSignatureFragment, SignOffViewModel>(Resource.Id.WorkOrder_DetailsTab, "SignOffContractorSignature"), true)
                .WithChildFragment(RegisterFragment<SignOffDetailsFragment, SignOffViewModel>(Resource.Id.WorkOrder_DetailsTab, "SignOffDetails"), true)
                .WithChildFragment(RegisterFragment<SignOffFeedbackFragment, SignOffViewModel>(Resource.Id.WorkOrder_DetailsTab, "SignOffFeedback"), true)
                .WithChildFragment(RegisterFragment<SignOffClientSignatureFragment, SignOffViewModel>(Resource.Id.WorkOrder_DetailsTab, "SignOffClientSignature"), true);
        }

        /// <summary>
        /// Registers three item wizards, stock, coded non-stock and direct purchase; each parent
        /// and its steps share one view-model type, and all steps go into the WorkOrder_DetailsTab
        /// container.
        /// </summary>
        private void RegisterStockItemWizardsFragments(int detailLayoutId)
        {
            RegisterFragment<StockItemWizardFragment, StockItemWizardViewModel>(detailLayoutId, "StockItemWizard")
                .WithChildFragment(RegisterFragment<StockItemWizardWarehouseFragment, StockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "StockItemWizardWarehouse"), true)
                .WithChildFragment(RegisterFragment<StockItemWizardStockItemFragment, StockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "StockItemWizardStockItem"), true)
                .WithChildFragment(RegisterFragment<StockItemWizardQuantityRequiredFragment, StockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "StockItemWizardQuantityRequired"), true);

            RegisterFragment<CodedNonStockItemWizardFragment, CodedNonStockItemWizardViewModel>(detailLayoutId, "CodedNonStockItemWizard")
                .WithChildFragment(RegisterFragment<CodedNonStockItemWizardWarehouseFragment, CodedNonStockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "CodedNonStockItemWizardWarehouse"), true)
                .WithChildFragment(RegisterFragment<CodedNonStockItemWizardStockItemFragment, CodedNonStockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "CodedNonStockItemWizardCodedNonStockItem"), true)
                .WithChildFragment(RegisterFragment<CodedNonStockItemWizardSupplierFragment, CodedNonStockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "CodedNonStockItemWizardSupplier"), true)
                .WithChildFragment(RegisterFragment<CodedNonStockItemWizardQuantityRequiredFragment, CodedNonStockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "CodedNonStockItemWizardQuantityRequired"), true)
                .WithChildFragment(RegisterFragment<CodedNonStockItemWizardItemCostFragment, CodedNonStockItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "CodedNonStockItemWizardItemCost"), true);

            RegisterFragment<DirectPurchaseItemWizardFragment, DirectPurchaseItemWizardViewModel>(detailLayoutId, "DirectPurchaseItemWizard")
                .WithChildFragment(RegisterFragment<DirectPurchaseItemWizardDescriptionFragment, DirectPurchaseItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "DirectPurchaseItemWizardDescription"), true)
                .WithChildFragment(RegisterFragment<DirectPurchaseItemWizardSupplierFragment, DirectPurchaseItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "DirectPurchaseItemWizardSupplier"), true)
                .WithChildFragment(RegisterFragment<DirectPurchaseItemWizardQuantityRequiredFragment, DirectPurchaseItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "DirectPurchaseItemWizardQuantityRequired"), true)
                .WithChildFragment(RegisterFragment<DirectPurchaseItemWizardItemCostFragment, DirectPurchaseItemWizardViewModel>(Resource.Id.WorkOrder_DetailsTab, "DirectPurchaseItemWizardItemCost"), true);
        }

        /// <summary>
        /// Dynamic shortcuts exist from API level 25, so older devices skip this; a non-empty list
        /// replaces the dynamic shortcuts, an empty one clears them all.
        /// </summary>
        private void AddShortcuts()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 25)
            {
                var shortcutManager = GetSystemService(ShortcutService) as Android.Content.PM.ShortcutManager;
                var shortcuts = new List<ShortcutInfo>();

                if (shortcuts.Count > 0)
                {
                    shortcutManager.SetDynamicShortcuts(shortcuts.ToArray());
                }
                else
                {
                    shortcutManager.RemoveAllDynamicShortcuts();
                }
            }
        }

        /// <summary>
        /// Logs the keys of the state being saved after the base has written its own entries to it.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            LogBundleKeys(outState);
        }

        /// <summary>
        /// Measures the bundle by writing it into a Parcel, with the size in whole kilobytes by
        /// integer division (3,500 bytes logs as 3K), then logs each key with its value.
        /// </summary>
        private static void LogBundleContents(Bundle state)
        {
            var parcel = Parcel.Obtain();
            parcel.WriteValue(state);
            var sizeInKb = parcel.DataSize() / 1024;
            Logger.Info($"{nameof(MainActivity)}: Bundle size={sizeInKb}K");

            var text = new StringBuilder();
            foreach (var key in state.KeySet())
            {
                text.AppendLine($"{key}={state.Get(key)}");
            }

            Logger.Info($"{nameof(MainActivity)}: Bundle contents={text}");
        }

        /// <summary>
        /// Logs the saved-state keys numbered from 1; an empty bundle logs nothing. Example: two
        /// keys give Key1 and Key2 with "(2 in total)".
        /// </summary>
        private static void LogBundleKeys(Bundle state)
        {
            var text = new StringBuilder();
            var index = 0;
            foreach (var key in state.KeySet())
            {
                // "index += 1" yields the updated value, so numbering starts at 1 and index ends
                // equal to the key count.
                text.AppendLine($"Key{index += 1}={key}");
            }

            if (index > 0)
            {
                Logger.Info($"{nameof(MainActivity)}: Bundle keys ({index} in total): {text}");
            }
        }
        #endregion
    }
}
