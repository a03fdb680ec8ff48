/*
 * Minimal app wiring used by the Android tests. The application registers the bootstrapper when it
 * is created; the bootstrapper registers two view models, maps the page names "TestStartup" and
 * "Order" to TestActivity and OrderFragment, and supplies the app, insights and resource loader.
 * TestActivity hosts the Order fragment in its container, and OrderFragment inflates a bound
 * layout whose save command is enabled only while the order has notes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Commands;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Logging;
using VelnoVel.Mobile.Core.Models;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace AndroidTests
{
    [Application]
    public class TestApplication : Android.App.Application
    {
        public override void OnCreate()
        {
            base.OnCreate();
            // Registered while the application is being created, before the bootstrap loader
            // starts the platform.
            Mxp.RegisterBootstrapper<TestBootstrapper>();
        }
    }

    public class TestBootstrapper : MxpAppBootstrapper
    {
        public TestBootstrapper(Context context) : base(context)
        {
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();
            // Registered so that the container can build these view models when a page is
            // navigated to.
            Mxp.IoC.RegisterSelf<StartViewModel>();
            Mxp.IoC.RegisterSelf<OrderViewModel>();
        }

        protected override void ConfigureNavigation(INavigationMapper mapper)
        {
            // These page names are the ones the tests pass in their NavigationRequest.
            mapper.AddMapping<StartViewModel, TestActivity>("TestStartup");
            mapper.AddMapping<OrderViewModel, OrderFragment>("Order");
            base.ConfigureNavigation(mapper);
        }

        protected override IMxpApp CreateApp() => new TestApp(new TestSettings(Mxp.Platform.SettingsStore), new MxpAppUpdater());

        protected override IMxpInsights CreateInsights() => new MxpInsights();

        protected override IResourceLoader CreateResourceLoader() => null;
    }

    public class TestApp : MxpAppBase
    {
        public TestApp(IMxpAppSettings settings, IMxpAppUpdater updater) : base(PlatformMoniker.Android, settings, updater, "test")
        {
        }
    }

    public class TestSettings : MxpAppSettings
    {
        public TestSettings(ISettingsStore store) : base(store, "Android Tests")
        {
        }
    }

    public class StartViewModel : MxpViewModel
    {
        public string Greeting { get; private set; }

        /// <summary>
        /// Reads the "Greeting" parameter from the navigation bundle; the test passes "Hello".
        /// </summary>
        public override void Initialise(IMxpBundle parameters) => Greeting = parameters.Read<string>("Greeting");
    }

    [Activity]
    public class TestActivity : MxpFragmentActivity
    {
        public TestActivity() : base(Resource.Layout.test_activity)
        {
        }

        public IMxpFragmentInfo OrderFragmentInfo { get; private set; }

        protected override void OnRegisterFragments(Bundle bundle)
        {
            // Registers OrderFragment under the tag "Order" in test_container; the tests look the
            // fragment up by this tag.
            OrderFragmentInfo = FragmentHost.RegisterFragment<OrderFragment, OrderViewModel>(Resource.Id.test_container, "Order");
        }
    }

    /// <summary>
    /// Gives the fragment a fixed Java class name, so it can be recreated by that name.
    /// </summary>
    [Register("androidtests.OrderFragment")]
    public class OrderFragment : MxpFragment<OrderViewModel>
    {
        /// <summary>
        /// BindingInflate binds the views of test_fragment to the view model while inflating; false
        /// means the view is not attached to the container here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            BindingInflate(Resource.Layout.test_fragment, inflater, container, false);
    }

    public class Order : BindableObject
    {
        private string _code;
        private string _notes;

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }
    }

    public class OrderViewModel : MxpViewModel
    {
        public OrderViewModel()
        {
            Order = new Order { Code = "WO-1" };
            // Save copies Notes into SavedNotes. CanExecute is false for null or empty notes, so a
            // new order, whose Notes is null, cannot be saved.
            SaveCommand = new MvxCommand(() => SavedNotes = Order.Notes, () => !string.IsNullOrEmpty(Order.Notes));
            // A change to any Order property, Code included, re-evaluates the command's
            // CanExecute.
            Order.PropertyChanged += (sender, args) => SaveCommand.RaiseCanExecuteChanged();
        }

        public Order Order { get; }

        public IMvxCommand SaveCommand { get; }

        public string SavedNotes { get; private set; }
    }

    /// <summary>
    /// Only holds the selection in IsSelected; UpdateSelectionUI draws nothing.
    /// </summary>
    public class SelectableItem : View, IMxpSelectableItem
    {
        public SelectableItem(Context context) : base(context)
        {
        }

        public bool IsSelected { get; set; }

        public void UpdateSelectionUI()
        {
        }
    }
}
