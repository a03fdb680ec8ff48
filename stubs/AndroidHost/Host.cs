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
        private int _intents;
        private int _outbox;
        private int _maps;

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

        /// <summary>Runs a user's action line (tap, menu, type, pick, dialog, open, back, show, wait) and returns the screen after it.</summary>
        public string Do(string line) => Run(() =>
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var arg = parts.Length > 1 ? parts[1] : null;
            switch (parts.Length == 0 ? "show" : parts[0])
            {
                case "tap":
                    // "tap <id> N": the Nth shown view with that id (e.g. a button in the Nth row with one).
                    if ((parts.Length > 2 && int.TryParse(parts[2], out var nth)
                            ? Views(HostDevice.TopDialog?.Window.DecorView ?? HostDevice.TopActivity?.Window.DecorView).Where(v => v.IsShown && IdName(v.Id) == arg).ElementAtOrDefault(nth)
                            : Find(arg)) is { } view)
                        HostDevice.Tap(view);
                    else if (!SelectMenuItem(arg))
                        return "no view or menu item " + arg + Environment.NewLine + ScreenText();
                    break;
                case "menu":
                    if (!SelectMenuItem(arg))
                        return "no menu item " + arg + Environment.NewLine + ScreenText();
                    break;
                case "type" when arg == "-" && Views(HostDevice.TopDialog?.Window.DecorView).OfType<TimePicker>().FirstOrDefault() is { } clock:
                    // "type - H:MM": the time (or duration) picker of the dialog on top.
                    var time = (parts.Length > 2 ? parts[2] : "0:00").Split(':');
                    clock.Hour = int.Parse(time[0]);
                    clock.Minute = int.Parse(time[1]);
                    break;
                case "type" when arg == "-" && Views(HostDevice.TopDialog?.Window.DecorView).OfType<SeekBar>().FirstOrDefault() is { } slider:
                    // "type - N": the seek bar of the dialog on top.
                    slider.Progress = int.Parse(parts.Length > 2 ? parts[2] : "0");
                    break;
                case "type":
                    // Into a text field, or into the edit text of a compound control (MxpTextEditLayout ...).
                    // "-": the text field with no id (an input dialog's).
                    if ((arg == "-" ? Views(HostDevice.TopDialog?.Window.DecorView).OfType<EditText>().FirstOrDefault(v => v.IsShown && v.Id <= 0)
                            : (Find(arg) ?? MenuActionView(arg)) is ViewGroup control ? Views(control).OfType<EditText>().FirstOrDefault() : Find(arg)) is not TextView field)
                        return "no text field " + arg + Environment.NewLine + ScreenText();
                    HostDevice.TypeText(field, parts.Length > 2 ? parts[2] : string.Empty);
                    break;
                case "pick":
                    var list = Find(arg);
                    var index = parts.Length > 2 && int.TryParse(parts[2], out var i) ? i : -1;
                    if (list is Spinner spinner && index >= 0 && index < (spinner.Adapter?.Count ?? 0))
                        spinner.SetSelection(index);
                    else if (list is Google.Android.Material.Tabs.TabLayout tabs && tabs.GetTabAt(index) is { } tab)
                        tab.Select();
                    else if (list is ViewGroup items && items.GetChildAt(index) is { } item)
                        HostDevice.Tap(item);
                    else
                        return "no list " + arg + " or no item " + index + Environment.NewLine + ScreenText();
                    break;
                case "hold":
                    // A long press on a list item.
                    if (Find(arg) is not ViewGroup rows || !int.TryParse(parts.Length > 2 ? parts[2] : null, out var row) || rows.GetChildAt(row) is not { } held)
                        return "no list " + arg + " or no item" + Environment.NewLine + ScreenText();
                    Android.Runtime.AndroidEnvironment.Run(() => held.PerformLongClick());
                    break;
                case "dialog":
                    var text = line.Trim().Substring("dialog".Length).Trim();
                    if (HostDevice.TopDialog is not { } dialog || Views(dialog.Window.DecorView).OfType<TextView>()
                            .FirstOrDefault(v => v.IsShown && string.Equals(v.Text, text, StringComparison.OrdinalIgnoreCase)) is not { } button)
                        return "no dialog button " + text + Environment.NewLine + ScreenText();
                    HostDevice.Tap(button);
                    break;
                case "answer":
                    // The other app the app is waiting for (file picker, viewer ...) returns that file, or is cancelled without one.
                    HostDevice.AnswerActivityResult(arg == null ? Result.Canceled : Result.Ok,
                        arg == null ? null : new Android.Content.Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.GetFullPath(arg)))));
                    break;
                case "camera":
                    Plugin.Media.CrossMedia.NextPhotoPath = arg == null ? null : System.IO.Path.GetFullPath(arg);
                    break;
                case "gallery":
                    Plugin.Media.CrossMedia.NextPickedPhotoPath = arg == null ? null : System.IO.Path.GetFullPath(arg);
                    break;
                case "sign":
                    // The PNG the user signs on the signature pad next.
                    VelnoVel.Mobile.Plugins.SignaturePad.SignaturePadTask.NextSignaturePath = arg == null ? null : System.IO.Path.GetFullPath(arg);
                    break;
                case "scan":
                    // The picture (with a barcode) the scanner's camera sees.
                    ZXing.Mobile.MobileBarcodeScanner.NextImagePath = arg == null ? null : System.IO.Path.GetFullPath(arg);
                    break;
                case "position":
                    // Where the device is: "position <latitude> <longitude>", or "position off" (location switched off).
                    Plugin.Geolocator.CrossGeolocator.DevicePosition = arg == null || arg == "off" ? null
                        : new Plugin.Geolocator.Abstractions.Position(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture), double.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "notification":
                    // "notification <id>" taps it, "... dismiss" swipes it away, "... <action title>" taps that action.
                    Android.App.Notification shown;
                    var nid = int.TryParse(arg, out var number) ? number : -1;
                    lock (HostDevice.Notifications)
                        HostDevice.Notifications.TryGetValue(nid, out shown);
                    var action = parts.Length > 2 ? shown?.Actions.FirstOrDefault(a => string.Equals(a.Title, parts[2], StringComparison.OrdinalIgnoreCase)) : null;
                    if (shown == null || parts.Length > 2 && parts[2] != "dismiss" && action == null)
                        return "no notification " + arg + " or no action " + (parts.Length > 2 ? parts[2] : "") + Environment.NewLine + ScreenText();
                    if (action != null)
                        Android.Runtime.AndroidEnvironment.Run(action.ActionIntent.Send);
                    else if (parts.Length > 2)
                        HostDevice.DismissNotification(nid);
                    else
                        HostDevice.TapNotification(nid);
                    break;
                case "open":
                    // A link the user taps (in a mail ...): a VIEW intent with the URL, taken by the app's activity whose intent filter matches.
                    HostDevice.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(arg)).AddCategory(Android.Content.Intent.CategoryBrowsable));
                    break;
                case "network":
                    // The device's connectivity: off, wifi or mobile.
                    VelnoVel.Mobile.Plugins.Network.NetworkDevice.State = arg == "off" ? VelnoVel.Mobile.Plugins.Network.ConnectivityState.NotConnected
                        : arg == "mobile" ? VelnoVel.Mobile.Plugins.Network.ConnectivityState.ConnectedViaCellularNetwork : VelnoVel.Mobile.Plugins.Network.ConnectivityState.ConnectedViaWifiNetwork;
                    break;
                case "back":
                    HostDevice.Back();
                    break;
                case "wait":
                    var until = DateTime.UtcNow.AddMilliseconds(int.TryParse(arg, out var ms) ? ms : 1000);
                    while (DateTime.UtcNow < until)
                        if (HostDevice.RunPending() == 0)
                            Thread.Sleep(5);
                    break;
                case "show":
                    break;
                default:
                    return "actions: tap <id> [N], menu <id>, type <id or -> <text>, pick <list id> <index>, hold <list id> <index>, dialog <button text>, answer [file], open <url>, camera <file>, gallery <file>, network off|wifi|mobile, notification <id> [dismiss|<action>], sign <png>, scan <picture>, position <lat> <lon>|off, back, show, wait <ms>";
            }

            Settle();
            return ScreenText();
        });

        /// <summary>
        /// Runs the main looper until it has been idle for QuietMillis, at most 3 s: work that keeps posting (a recording's
        /// timer, an animation) does not hold the screen back.
        /// </summary>
        private static void Settle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(3);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline && (DateTime.UtcNow - quietSince).TotalMilliseconds < QuietMillis)
            {
                if (HostDevice.RunPending() > 0)
                    quietSince = DateTime.UtcNow;
                else
                    Thread.Sleep(5);
            }
        }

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
            // The items of a submenu (e.g. Attach: take photo, choose file ...), which Android shows when its item is tapped.
            foreach (var sub in items.Where(i => i.HasSubMenu))
                lines.Add("    " + IdName(sub.ItemId) + ": " + string.Join(", ", Enumerable.Range(0, sub.SubMenu.Size()).Select(i => sub.SubMenu.GetItem(i)).Where(i => i.IsVisible)
                    .Select(i => IdName(i.ItemId) + " \"" + i.TitleFormatted + "\"")));
            if (HostDevice.TopDialog is { } dialog)
            {
                lines.Add("dialog" + (string.IsNullOrEmpty(dialog.Title) ? "" : " \"" + dialog.Title + "\"") + ":");
                Describe(dialog.Window.DecorView, lines, "  ");
            }

            lock (HostDevice.Toasts)
                lines.AddRange(HostDevice.Toasts.Skip(_toasts).Select(t => "toast \"" + t.Text + "\""));
            _toasts = HostDevice.Toasts.Count;
            lock (HostDevice.StartedIntents)
                lines.AddRange(HostDevice.StartedIntents.Skip(_intents).Select(i => "other app: " + i.Action + " " + i.Data + (HostDevice.AwaitingActivityResult ? " (waiting for answer/back)" : "")));
            _intents = HostDevice.StartedIntents.Count;
            lock (Plugin.Messaging.CrossMessaging.Outbox)
                lines.AddRange(Plugin.Messaging.CrossMessaging.Outbox.Skip(_outbox).Select(m => "other app: " + m.Replace("\n", " / ")));
            _outbox = Plugin.Messaging.CrossMessaging.Outbox.Count;
            lock (Plugin.ExternalMaps.CrossExternalMaps.Requests)
                lines.AddRange(Plugin.ExternalMaps.CrossExternalMaps.Requests.Skip(_maps).Select(m => "other app: " + m));
            _maps = Plugin.ExternalMaps.CrossExternalMaps.Requests.Count;
            lock (HostDevice.Snackbars)
                lines.AddRange(HostDevice.Snackbars.Skip(_snackbars).Select(s => "snackbar \"" + s + "\""));
            _snackbars = HostDevice.Snackbars.Count;
            lock (HostDevice.Notifications)
                lines.AddRange(HostDevice.Notifications.Select(n => "notification " + n.Key + " \"" + n.Value.ToString().Replace("\n", " / ") + "\""
                                                                    + string.Concat(n.Value.Actions.Select(a => " [" + a.Title + "]"))));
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
                    HostDevice.FireDueAlarms();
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
                                         ?? (HostDevice.TopDialog == null ? null : Views(HostDevice.TopActivity?.Window.DecorView).FirstOrDefault(v => v.IsShown && IdName(v.Id) == name))
                                         // A view built in code, by its accessibility id (content description).
                                         ?? Views(root).FirstOrDefault(v => v.IsShown && v.ContentDescription == name)
                                         // A settings row, by its preference key.
                                         ?? Views(root).FirstOrDefault(v => v.IsShown && v.Clickable && v.Tag is Java.Lang.String key && key.ToString() == name);
        }

        /// <summary>The action view of a menu item (a search field in the toolbar), by the item's id name.</summary>
        private static View MenuActionView(string name)
        {
            var id = HostDevice.Application.Resources.GetIdentifier(name, "id", HostDevice.PackageName);
            return id == 0 ? null : HostDevice.TopActivity?.OptionsMenu?.FindItem(id)?.ActionView;
        }

        private static IEnumerable<View> Views(View view)
        {
            if (view == null)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    if (!OffScreen(group, group.GetChildAt(i)))
                        foreach (var child in Views(group.GetChildAt(i)))
                            yield return child;
        }

        /// <summary>A page of a pager other than the one shown (the pager keeps its neighbours ready off the screen).</summary>
        private static bool OffScreen(ViewGroup parent, View child) =>
            parent is AndroidX.ViewPager.Widget.ViewPager pager && pager.CurrentPageView is { } page && child != page;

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
            var name = IdName(view.Id) ?? view.ContentDescription;
            var state = (view.Enabled ? "" : " [disabled]") + (view is CompoundButton c ? c.Checked ? " [x]" : " [ ]" : view is CheckedTextView ct && ct.Checked ? " [x]" : "");
            switch (view)
            {
                case AndroidX.AppCompat.Widget.Toolbar toolbar:
                    if (!string.IsNullOrEmpty(toolbar.Title))
                        lines.Add(indent + "title \"" + toolbar.Title + "\"");
                    break;
                case Google.Android.Material.Navigation.NavigationView navigation:
                    // The open drawer's items (choose one with "menu <id>").
                    var entries = Enumerable.Range(0, navigation.Menu.Size()).Select(i => navigation.Menu.GetItem(i)).Where(i => i.IsVisible);
                    lines.Add(indent + "drawer: " + string.Join(", ", entries.Select(i => IdName(i.ItemId) + " \"" + i.TitleFormatted + "\"")));
                    break;
                case RecyclerView or AdapterView when view is not Spinner:
                    var group = (ViewGroup)view;
                    lines.Add(indent + "list " + name + " (" + group.ChildCount + " items)");
                    for (var i = 0; i < group.ChildCount; i++)
                        lines.Add(indent + "  [" + i + "] " + string.Join(" | ", Views(group.GetChildAt(i)).OfType<TextView>()
                            .Where(t => t.IsShown && !string.IsNullOrEmpty(t.Text)).Select(t => t.Text)));
                    return;
                case Android.Webkit.WebView web:
                    lines.Add(indent + (name ?? "-") + " WebView " + web.Url);
                    return;
                case SeekBar slider:
                    lines.Add(indent + (name ?? "-") + " SeekBar " + slider.Progress + " (" + slider.Min + ".." + slider.Max + ")" + state);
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
                case ViewGroup when name != null && view.GetType().Namespace?.StartsWith("VelnoVel") == true && view is not AndroidX.ViewPager.Widget.ViewPager
                                    && Views(view).Skip(1).All(v => IdName(v.Id) == null):
                    // The app's compound controls (lookup and edit layouts, no ids inside): their texts on one line.
                    lines.Add(indent + name + " " + view.GetType().Name + " \"" + string.Join(" | ", Views(view).OfType<TextView>()
                        .Where(t => t.IsShown && !string.IsNullOrEmpty(t.Text)).Select(t => t.Text)) + "\"" + state);
                    return;
                case ViewGroup when name == null && view.Clickable && view.Tag is Java.Lang.String key && key.ToString().Length > 0:
                    // A settings row: its preference key (tap it by that), then its title and summary.
                    lines.Add(indent + key + " " + view.GetType().Name + state + (Views(view).OfType<CompoundButton>().FirstOrDefault() is { } onOff ? onOff.Checked ? " [x]" : " [ ]" : ""));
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
                    if (!OffScreen(children, children.GetChildAt(i)))
                        Describe(children.GetChildAt(i), lines, indent);
        }
    }
}
