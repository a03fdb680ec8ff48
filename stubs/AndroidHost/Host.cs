// Stand-in for the Android device (host): starts the app as Android does and plays its user, one action a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace AndroidHost
{
    /// <summary>
    /// The device: a main thread of its own that keeps the app's main looper running; on it the app is created
    /// (application from the manifest, OnCreate, launcher activity) and the user's actions are delivered.
    /// </summary>
    public sealed class Host
    {
        /// <summary>The app that is installed: the Work Manager Android head.</summary>
        public const string AppAssembly = "VelnoVel.Mobile.WorkManager.Android";

        /// <summary>How long the main looper has to be idle after an action before the screen is read.</summary>
        public const int QuietMillis = 300;

        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private Exception _crash;
        private int _toasts;
        private int _snackbars;

        public Host(string dataDir)
        {
            new Thread(Loop) { IsBackground = true, Name = "main" }.Start();
            Run(() =>
            {
                HostDevice.DataDir = dataDir;
                HostDevice.Launch(Assembly.Load(AppAssembly));
                // The launcher (splash) activity stays on top while the app loads.
                var launcher = HostDevice.StartLauncherActivity();
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (HostDevice.TopActivity == launcher && DateTime.UtcNow < deadline)
                    HostDevice.RunPending(10);
                HostDevice.RunPending(QuietMillis);
            });
        }

        /// <summary>Runs a user's action line (tap, menu, type, pick, dialog, back, show, wait) and returns the screen after it.</summary>
        public string Do(string line) => Run(() =>
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var arg = parts.Length > 1 ? parts[1] : null;
            switch (parts.Length == 0 ? "show" : parts[0])
            {
                case "tap":
                    if (Find(arg) is { } view)
                        HostDevice.Tap(view);
                    else if (!SelectMenuItem(arg))
                        return "no view or menu item " + arg + Environment.NewLine + ScreenText();
                    break;
                case "menu":
                    if (!SelectMenuItem(arg))
                        return "no menu item " + arg + Environment.NewLine + ScreenText();
                    break;
                case "type":
                    if (Find(arg) is not TextView field)
                        return "no text field " + arg + Environment.NewLine + ScreenText();
                    HostDevice.TypeText(field, parts.Length > 2 ? parts[2] : string.Empty);
                    break;
                case "pick":
                    var list = Find(arg);
                    var index = parts.Length > 2 && int.TryParse(parts[2], out var i) ? i : -1;
                    if (list is Spinner spinner && index >= 0 && index < (spinner.Adapter?.Count ?? 0))
                        spinner.SetSelection(index);
                    else if (list is ViewGroup items && items.GetChildAt(index) is { } item)
                        HostDevice.Tap(item);
                    else
                        return "no list " + arg + " or no item " + index + Environment.NewLine + ScreenText();
                    break;
                case "dialog":
                    var text = line.Trim().Substring("dialog".Length).Trim();
                    if (HostDevice.TopDialog is not { } dialog || Views(dialog.Window.DecorView).OfType<TextView>()
                            .FirstOrDefault(v => v.IsShown && string.Equals(v.Text, text, StringComparison.OrdinalIgnoreCase)) is not { } button)
                        return "no dialog button " + text + Environment.NewLine + ScreenText();
                    HostDevice.Tap(button);
                    break;
                case "back":
                    HostDevice.Back();
                    break;
                case "wait":
                    var until = DateTime.UtcNow.AddMilliseconds(int.TryParse(arg, out var ms) ? ms : 1000);
                    while (DateTime.UtcNow < until)
                        HostDevice.RunPending(10);
                    break;
                case "show":
                    break;
                default:
                    return "actions: tap <id>, menu <id>, type <id> <text>, pick <list id> <index>, dialog <button text>, back, show, wait <ms>";
            }

            HostDevice.RunPending(QuietMillis);
            return ScreenText();
        });

        /// <summary>What the user sees: the top activity's views, its menu, the dialog on top, new toasts and snackbars, notifications.</summary>
        public string Screen() => Run(ScreenText);

        private string ScreenText()
        {
            var lines = new List<string>();
            var activity = HostDevice.TopActivity;
            lines.Add(activity == null ? "(no activity: the app is closed)" : "[" + activity.GetType().Name + "]");
            if (activity != null)
                Describe(activity.Window.DecorView, lines, "  ");
            var menu = activity?.CurrentActionMode?.Menu ?? (activity?.OptionsMenuShown == true ? activity.OptionsMenu : null);
            var items = Enumerable.Range(0, menu?.Size() ?? 0).Select(i => menu.GetItem(i)).Where(i => i.IsVisible).ToList();
            if (items.Count > 0)
                lines.Add("  menu: " + string.Join(", ", items.Select(i => IdName(i.ItemId) + " \"" + i.TitleFormatted + "\"" + (i.IsEnabled ? "" : " [disabled]"))));
            if (HostDevice.TopDialog is { } dialog)
            {
                lines.Add("dialog" + (string.IsNullOrEmpty(dialog.Title) ? "" : " \"" + dialog.Title + "\"") + ":");
                Describe(dialog.Window.DecorView, lines, "  ");
            }

            lock (HostDevice.Toasts)
                lines.AddRange(HostDevice.Toasts.Skip(_toasts).Select(t => "toast \"" + t.Text + "\""));
            _toasts = HostDevice.Toasts.Count;
            lock (HostDevice.Snackbars)
                lines.AddRange(HostDevice.Snackbars.Skip(_snackbars).Select(s => "snackbar \"" + s + "\""));
            _snackbars = HostDevice.Snackbars.Count;
            lock (HostDevice.Notifications)
                lines.AddRange(HostDevice.Notifications.Select(n => "notification " + n.Key + " \"" + n.Value.ToString().Replace("\n", " / ") + "\""));
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Runs the function on the main thread and returns its result; an exception the app does not handle ends the app.</summary>
        public T Run<T>(Func<T> function)
        {
            if (_crash != null)
                throw new InvalidOperationException("The app stopped: " + _crash.Message, _crash);
            var done = new TaskCompletionSource<T>();
            _work.Add(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Run(Action action) => Run(() =>
        {
            action();
            return true;
        });

        private void Loop()
        {
            while (true)
            {
                if (_work.TryTake(out var action, 10))
                    action();
                if (_crash != null)
                    continue;
                try
                {
                    HostDevice.RunPending();
                }
                catch (Exception e)
                {
                    _crash = e;
                }
            }
        }

        private static bool SelectMenuItem(string name)
        {
            var id = name == "home" ? Android.Resource.Id.Home : HostDevice.Application.Resources.GetIdentifier(name, "id", HostDevice.PackageName);
            if (id == 0)
                return false;
            if (HostDevice.SelectMenuItem(id))
                return true;
            // An item of the navigation drawer.
            var drawer = HostDevice.TopActivity == null ? null : Views(HostDevice.TopActivity.Window.DecorView).OfType<Google.Android.Material.Navigation.NavigationView>().FirstOrDefault(n => n.Menu.FindItem(id) != null);
            return drawer != null && drawer.Menu.PerformIdentifierAction(id, MenuPerformFlags.None);
        }

        /// <summary>The shown view with that id name: in the dialog on top, else in the top activity.</summary>
        private static View Find(string name)
        {
            var root = HostDevice.TopDialog?.Window.DecorView ?? HostDevice.TopActivity?.Window.DecorView;
            return root == null ? null : Views(root).FirstOrDefault(v => v.IsShown && IdName(v.Id) == name)
                                         ?? (HostDevice.TopDialog == null ? null : Views(HostDevice.TopActivity?.Window.DecorView).FirstOrDefault(v => v.IsShown && IdName(v.Id) == name));
        }

        private static IEnumerable<View> Views(View view)
        {
            if (view == null)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Views(group.GetChildAt(i)))
                        yield return child;
        }

        private static string IdName(int id)
        {
            if (id <= 0)
                return null;
            try
            {
                return HostDevice.Application.Resources.GetResourceEntryName(id);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return null;
            }
        }

        private static void Describe(View view, List<string> lines, string indent)
        {
            if (!view.IsShown || view.Parent is AndroidX.DrawerLayout.Widget.DrawerLayout drawers && drawers.IndexOfChild(view) > 0 && !drawers.IsDrawerOpen(view))
                return;
            var name = IdName(view.Id);
            var state = (view.Enabled ? "" : " [disabled]") + (view is CompoundButton c ? c.Checked ? " [x]" : " [ ]" : view is CheckedTextView ct && ct.Checked ? " [x]" : "");
            switch (view)
            {
                case AndroidX.AppCompat.Widget.Toolbar toolbar:
                    if (!string.IsNullOrEmpty(toolbar.Title))
                        lines.Add(indent + "title \"" + toolbar.Title + "\"");
                    break;
                case RecyclerView or AdapterView when view is not Spinner:
                    var group = (ViewGroup)view;
                    lines.Add(indent + "list " + name + " (" + group.ChildCount + " items)");
                    for (var i = 0; i < group.ChildCount; i++)
                        lines.Add(indent + "  [" + i + "] " + string.Join(" | ", Views(group.GetChildAt(i)).OfType<TextView>()
                            .Where(t => t.IsShown && !string.IsNullOrEmpty(t.Text)).Select(t => t.Text)));
                    return;
                case Spinner spinner:
                    lines.Add(indent + name + " Spinner \"" + spinner.SelectedItem + "\" (" + (spinner.Adapter?.Count ?? 0) + " items)" + state);
                    return;
                case TextView text:
                    if (name != null || !string.IsNullOrEmpty(text.Text))
                        lines.Add(indent + (name ?? "-") + " " + view.GetType().Name + " \"" + text.Text + "\"" + state
                                  + (string.IsNullOrEmpty(text.Text) && !string.IsNullOrEmpty(text.Hint) ? " hint \"" + text.Hint + "\"" : "")
                                  + (text.Error != null ? " error \"" + text.Error + "\"" : ""));
                    return;
                case Google.Android.Material.TextField.TextInputLayout layout when layout.Error != null:
                    lines.Add(indent + (name ?? "-") + " error \"" + layout.Error + "\"");
                    break;
                case ViewGroup:
                    break;
                default:
                    if (name != null && view.Clickable)
                        lines.Add(indent + name + " " + view.GetType().Name + state);
                    return;
            }

            if (view is ViewGroup children)
                for (var i = 0; i < children.ChildCount; i++)
                    Describe(children.GetChildAt(i), lines, indent);
        }
    }
}
