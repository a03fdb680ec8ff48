using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Views;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AppTests
{
    /// <summary>
    /// Reads the app's navigation map as its bootstrapper configures it (the app itself runs its own bootstrapper).
    /// </summary>
    public class NavigationMapReader : AppBootstrapper
    {
        public NavigationMapReader(Context context) : base(context)
        {
        }

        public List<NavigationMapEntry> Read()
        {
            var recorder = new Recorder();
            ConfigureNavigation(recorder);
            return recorder.Map;
        }

        private sealed class Recorder : INavigationMapper
        {
            public List<NavigationMapEntry> Map { get; } = new List<NavigationMapEntry>();

            public INavigationMapper AddMapping(NavigationMapEntry entry)
            {
                Map.Add(entry);
                return this;
            }

            public INavigationMapper AddMapping<TViewModel, TView>(string pageName) =>
                AddMapping(new NavigationMapEntry(pageName, typeof(TViewModel), typeof(TView)));

            public NavigationMapEntry ResolveMapping(string pageName) => Map.FirstOrDefault(e => e.PageName == pageName);
        }
    }

    /// <summary>
    /// Gives each screen its view model as the container makes it: what a view model reads from its navigation
    /// parameters is the business of the screen that navigates there.
    /// </summary>
    public class ContainerViewModelLoader : IMxpViewModelLoader
    {
        public IMxpViewModel LoadViewModel(Type viewModelType, IMxpBundle parameters, IMxpBundle savedState) =>
            (IMxpViewModel)Mxp.IoC.Resolve(viewModelType);
    }

    public class NavigationMapTests
    {
        /// <summary>
        /// The app starts from its launcher to MainActivity; then, for a signed-in user, every fragment page of the
        /// navigation map is navigated to (a pager page through the screen that holds it) and must show its view,
        /// inflated from its layout, with every binding made.
        /// </summary>
        [Fact]
        public void Every_screen_of_the_navigation_map_opens_with_its_layout_bound()
        {
            var log = new StringWriter();
            var failures = new List<string>();
            RunOnMainThread(() =>
            {
                HostDevice.DataDir = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
                HostDevice.LogWriter = log;
                HostDevice.Launch(typeof(AndroidApp));
                HostDevice.StartLauncherActivity();
                WaitFor(() => HostDevice.TopActivity is MainActivity);
                var map = new NavigationMapReader(Application.Context).Read();
                Assert.Equal(59, map.Count);

                Mxp.App.State().Save(new UserProfile { Name = "Tech" }, new UserProfileConnection { Name = "Main", ServerUrl = "http://127.0.0.1:1/" },
                    new WorkManagerDesignerFactory().Create());
                Mxp.IoC.RegisterSingletonInstance<IMxpViewModelLoader>(new ContainerViewModelLoader());
                var host = Mxp.IoC.Resolve<IMxpFragmentHost>();

                foreach (var entry in map.Where(e => typeof(Fragment).IsAssignableFrom(e.View)))
                {
                    try
                    {
                        var activity = (MainActivity)HostDevice.TopActivity;
                        var parent = host.FindFragmentInfoByTag(entry.PageName)?.ParentTag;
                        Mxp.IoC.Resolve<INavigationService>().Navigate(new NavigationRequest(parent ?? entry.PageName));
                        WaitFor(() => Shown(activity.SupportFragmentManager.Fragments)
                            .Any(f => (parent != null || f.Tag == entry.PageName) && f.GetType() == entry.View && f.View != null));
                    }
                    catch (Exception e)
                    {
                        failures.Add(entry.PageName + ": " + e);
                    }
                }

                // The create wizard's asset step is also a screen of its own (a work order's asset lookup).
                Mxp.IoC.Resolve<INavigationService>().Navigate(new NavigationRequest("AssetLookup"));
                WaitFor(() => ((MainActivity)HostDevice.TopActivity).SupportFragmentManager.FindFragmentById(VelnoVel.Mobile.WorkManager.Resource.Id.MainDetailLayout) is AssetLookupFragment { View: not null });
            });

            failures.AddRange(log.ToString().Split('\n').Where(line => line.Contains("MvxBind")));
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }

        private static IEnumerable<Fragment> Shown(IEnumerable<Fragment> fragments) =>
            fragments.SelectMany(f => new[] { f }.Concat(Shown(f.ChildFragmentManager.Fragments)));

        private static void RunOnMainThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception("The app stopped", error);
        }

        private static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("Condition not met");
                HostDevice.RunPending(20);
            }
        }
    }
}
