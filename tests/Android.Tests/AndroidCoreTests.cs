/*
 * Starts the test app once for the whole test class on a thread of its own that plays Android's
 * main thread, and brings the platform up through the bootstrap loader. Test code is queued to
 * that thread: Run blocks the caller until the action has finished and rethrows its exception, and
 * WaitFor lets pending host work run until a condition holds or 20 seconds pass. The tests check
 * what bootstrap reported, navigation to a mapped activity and its fragment, two-way binding,
 * dialog callbacks, and a selectable group. All tests share one host, so activities opened by one
 * test are still there for the next.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.App;
using MvvmCross;
using MvvmCross.Platforms.Android;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Bootstrap;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Notifications;
using VelnoVel.Mobile.Core.Views;
using Xunit;

namespace AndroidTests
{
    /// <summary>
    /// Launches the test app on a thread of its own (Android's main thread) and brings the platform up through the
    /// bootstrap loader, recording what the loader reports.
    /// </summary>
    public sealed class AndroidHost : IBootstrapListener
    {
        /// <summary>
        /// Actions run one at a time, in the order queued, on the single main thread, so every
        /// platform call happens on that thread.
        /// </summary>
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        public AndroidHost()
        {
            // A background thread, so it does not keep the test process alive; between actions it
            // blocks waiting for the next one.
            new Thread(() =>
            {
                foreach (var action in _work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true }.Start();

            // Because Run blocks, the constructor returns only once bootstrap has reported
            // completion; a failure or a timeout becomes the fixture's exception.
            Run(() =>
            {
                // A new GUID-named data directory for each run, so nothing saved by an earlier run
                // is read back.
                HostDevice.DataDir = Path.Combine(Path.GetTempPath(), "android-tests-" + Guid.NewGuid().ToString("N"));
                HostDevice.Launch(typeof(TestApplication).Assembly);
                // The loader reports back through OnProgressUpdate and OnComplete on this host;
                // WaitFor runs queued work until Completed is set, whether to true or to false.
                new BootstrapLoaderTask(this).Execute(Application.Context);
                WaitFor(() => Completed != null);
            });
        }

        public List<int> Progress { get; } = new List<int>();

        /// <summary>
        /// Null until the loader reports completion, then the loader's result.
        /// </summary>
        public bool? Completed { get; private set; }

        public void OnComplete(bool result) => Completed = result;

        public void OnProgressUpdate(int value) => Progress.Add(value);

        /// <summary>
        /// Runs the action on the main thread.
        /// </summary>
        public void Run(Action action)
        {
            // Carries the action's outcome back to the thread that called Run.
            var done = new TaskCompletionSource<bool>();
            _work.Add(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    // GetResult below rethrows this exception on the caller, so an assertion that
                    // fails inside Run fails the test.
                    done.SetException(e);
                }
            });
            // Blocks until the main thread has run the action. A Run call made from inside such an
            // action would wait forever, because the main thread is still busy with the outer one;
            // code already on the main thread calls WaitFor instead.
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs the main thread's queue until the condition holds (at most 20 seconds).
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            // The condition is checked before any work runs, so a condition that already holds
            // returns at once.
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("Condition not met");
                // Lets pending host work run between checks, which is what allows the condition to
                // become true.
                HostDevice.RunPending(20);
            }
        }
    }

    public class AndroidCoreTests : IClassFixture<AndroidHost>
    {
        private readonly AndroidHost _host;

        public AndroidCoreTests(AndroidHost host)
        {
            _host = host;
        }

        [Fact]
        public void Bootstrap_loader_initializes_the_ui_and_the_presenter_opens_the_mapped_activity_with_its_view_model()
        {
            // The exact progress values the loader reported, in order.
            Assert.Equal(new[] { 10, 20, 50, 70 }, _host.Progress);
            Assert.True(_host.Completed);

            _host.Run(() =>
            {
                // InitializeUI ran: the bootstrapper is MvvmCross's Android globals and the presenter is registered.
                Assert.IsType<TestBootstrapper>(Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>());

                // StartViewModel.Initialise reads "Greeting" from this bundle; the assertion below
                // checks that it arrived.
                var request = new NavigationRequest("TestStartup", new NavigationContext(MxpBundle.WithParameter("Greeting", "Hello")));
                var activity = OpenTestActivity(request);
                Assert.Equal("Hello", Assert.IsType<StartViewModel>(activity.ViewModel).Greeting);
            });
        }

        [Fact]
        public void Fragment_bound_to_its_view_model_shows_its_values_takes_typed_text_and_runs_the_command_on_click()
        {
            _host.Run(() =>
            {
                OpenTestActivity(new NavigationRequest("TestStartup"));
                // Order maps to OrderFragment, which the test activity hosts; the wait below holds
                // until the fragment's save button is in the layout.
                Mxp.IoC.Resolve<INavigationService>().Navigate(new NavigationRequest("Order") { Flags = NavigationFlags.ClearTask });
                var activity = (TestActivity)HostDevice.TopActivity;
                AndroidHost.WaitFor(() => activity.FindViewById(Resource.Id.test_save) != null);

                var fragment = (OrderFragment)activity.SupportFragmentManager.FindFragmentByTag("Order");
                var viewModel = fragment.ViewModel;
                var title = activity.FindViewById<TextView>(Resource.Id.test_title);
                var notes = activity.FindViewById<EditText>(Resource.Id.test_notes);
                var save = activity.FindViewById<Button>(Resource.Id.test_save);
                Assert.Equal("WO-1", title.Text);
                // Notes start out empty, so the save command cannot run and the bound button is
                // disabled.
                Assert.False(save.Enabled);

                // The typed text goes through the binding into Order.Notes; the PropertyChanged
                // handler re-evaluates the command, and that enables the button.
                HostDevice.TypeText(notes, "Pump replaced");
                Assert.Equal("Pump replaced", viewModel.Order.Notes);
                Assert.True(save.Enabled);
                Assert.True(HostDevice.Tap(save));
                Assert.Equal("Pump replaced", viewModel.SavedNotes);

                // Binding also works from the model outward: changing the code updates the title
                // view.
                viewModel.Order.Code = "WO-2";
                Assert.Equal("WO-2", title.Text);
            });
        }

        [Fact]
        public void Synchronous_confirm_and_input_call_back_with_the_button_the_user_presses_and_skipped_dialogs_answer_as_cancelled()
        {
            _host.Run(() =>
            {
                var activity = OpenTestActivity(new NavigationRequest("TestStartup"));
                var user = (UserInteraction)Mxp.IoC.Resolve<IUserInteraction>();
                var answers = new List<string>();

                // A Confirm answered with the negative button adds nothing; the Input answered
                // positively passes on its initial text; the two-argument Input answered
                // negatively gets false and an empty or null text.
                user.Confirm("Delete the spare?", () => answers.Add("deleted"));
                Press(DialogButtonType.Negative);
                user.Input("Notes", text => answers.Add(text), initialText: "Seal replaced");
                Press(DialogButtonType.Positive);
                user.Input("Notes", (ok, text) => answers.Add(ok + " " + text), initialText: "Pump");
                Press(DialogButtonType.Negative);

                // The callbacks can arrive after the dialogs have closed, so the test waits for
                // both answers.
                AndroidHost.WaitFor(() => answers.Count == 2);
                Assert.Equal(new[] { "Seal replaced", "False " }, answers);

                // With the activity in the background the dialogs are skipped and answer as their cancel does.
                activity.MoveTaskToBack(true);
                AndroidHost.WaitFor(() => activity.IsSuspended);
                var alert = user.AlertAsync("Sync failed");
                var confirm = user.ConfirmAsync("Restore the database?");
                var input = user.InputAsync("Notes", initialText: "Pump");
                var option = user.SingleOptionPromptAsync("Open", new List<string> { "Viewer", "Browser" });
                // No button is pressed here: each dialog task completes with its cancelled answer.
                // The alert's result is not checked.
                AndroidHost.WaitFor(() => alert.IsCompleted && confirm.IsCompleted && input.IsCompleted && option.IsCompleted);
                Assert.False(confirm.Result);
                Assert.False(input.Result.Ok);
                Assert.True(option.Result.Cancelled);

                // The presenter shows fragments in the oldest test activity, so this one goes.
                activity.Finish();
                AndroidHost.WaitFor(() => activity.IsDestroyed);
            });
        }

        [Fact]
        public void Selectable_group_keeps_the_chosen_item_when_it_is_detached_and_attached_again()
        {
            _host.Run(() =>
            {
                // Showing the group inside a Dialog attaches it to a window.
                var group = new MxpSelectableGroup(Application.Context);
                var first = new SelectableItem(Application.Context);
                var second = new SelectableItem(Application.Context);
                group.AddView(first);
                group.AddView(second);
                var dialog = new Dialog(Application.Context);
                dialog.SetContentView(group);
                dialog.Show();
                // Once shown, the first item added is the selected one.
                Assert.Same(first, group.SelectedItem);

                group.SelectedItem = second;
                // Hiding, showing again and dismissing takes the group through detach and attach;
                // the choice made before must survive this.
                dialog.Hide();
                dialog.Show();
                dialog.Dismiss();

                Assert.Same(second, group.SelectedItem);
                Assert.False(first.IsSelected);
            });
        }

        /// <summary>Navigates to a test activity and returns it once it is on top.</summary>
        private static TestActivity OpenTestActivity(NavigationRequest request)
        {
            // The current top activity is remembered so that a new TestActivity opened over an
            // earlier one can be told apart from it.
            var before = HostDevice.TopActivity;
            Mxp.IoC.Resolve<INavigationService>().Navigate(request);
            AndroidHost.WaitFor(() => HostDevice.TopActivity is TestActivity && HostDevice.TopActivity != before);
            return (TestActivity)HostDevice.TopActivity;
        }

        private static void Press(DialogButtonType button)
        {
            // Waits for an alert, taps the button whose id is the enum value, then waits until no
            // dialog is on top so the next step starts clean.
            AndroidHost.WaitFor(() => HostDevice.TopDialog is AlertDialog);
            Assert.True(HostDevice.Tap(((AlertDialog)HostDevice.TopDialog).GetButton((int)button)));
            AndroidHost.WaitFor(() => HostDevice.TopDialog == null);
        }
    }
}
