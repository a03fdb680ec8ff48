// Stand-in for Mono.Android (Android host): Activity. The host's activity manager (HostDevice) creates it from an
// intent and drives its lifecycle; it holds a window with the content view, the options menu and an action mode.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public class SuperNotCalledException : Java.Lang.RuntimeException
    {
        public SuperNotCalledException(string message) : base(message)
        {
        }
    }

    public class Activity : ContextWrapper
    {
        private LayoutInflater _inflater;
        private Menu _optionsMenu;
        private bool _menuInvalidated;
        private bool _called;
        private bool _backTracking;

        public Activity() : base(HostDevice.Application)
        {
            Window = new Window(this);
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            AttachBaseContext(HostDevice.Application);
            Window = new Window(this);
        }

        public Intent Intent { get; set; }

        public Application Application => HostDevice.Application;

        public override Context ApplicationContext => HostDevice.Application ?? (Context)this;

        public Window Window { get; }

        public virtual LayoutInflater LayoutInflater => _inflater ??= new ActivityLayoutInflater(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public Java.Lang.ClassLoader ClassLoader => Java.Lang.ClassLoader.SystemClassLoader;

        public string Title { get; set; }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; internal set; }

        /// <summary>
        /// Fixed at false, since this host never recreates an activity for a configuration change;
        /// on Android it is true while the activity is being torn down to be recreated.
        /// </summary>
        public bool IsChangingConfigurations => false;

        public View CurrentFocus => Window.CurrentFocus;

        /// <summary>The current contextual action bar (null when none).</summary>
        public ActionMode CurrentActionMode { get; private set; }

        /// <summary>The options menu as last built (OnCreateOptionsMenu + OnPrepareOptionsMenu); null before it is built.</summary>
        public IMenu OptionsMenu => _optionsMenu;

        /// <summary>Whether the options menu is shown (OnCreateOptionsMenu returned true).</summary>
        public bool OptionsMenuShown { get; private set; }

        internal LifecycleState State { get; set; }

        internal Activity ResultTo { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        internal Bundle SavedState { get; set; }

        public void SetTitle(int titleId) => Title = Resources.GetString(titleId);

        public virtual void SetContentView(int layoutResID)
        {
            var content = Window.Decor.Content;
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)Window.FindViewById(id);

        /// <summary>
        /// An empty body, so no theme is applied; Android applies the given theme to the activity's
        /// context.
        /// </summary>
        public void SetTheme(int resid)
        {
        }

        /// <summary>
        /// Throws only after OnCreate has returned and otherwise returns true for any feature;
        /// Android throws once content has been added, even inside onCreate, and returns false for
        /// a feature it cannot give.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            if (State != LifecycleState.Initialized)
                throw new Android.Util.AndroidRuntimeException("requestFeature() must be called before adding content");
            return true;
        }

        /// <summary>Runs the action now on the main thread, or queues it there from another thread.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper == null || Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        public override void StartActivity(Intent intent) => HostDevice.ActivityManagerImpl.Start(this, intent, -1, null);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => HostDevice.ActivityManagerImpl.Start(this, intent, requestCode, null);

        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        /// <summary>Closes the activity (its pause/stop/destroy run on the main looper, as on Android).</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            HostDevice.ActivityManagerImpl.Finish(this);
        }

        /// <summary>
        /// nonRoot is ignored and the result is always true; on Android, with nonRoot false the
        /// call does nothing and returns false unless this activity is the task's root.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            HostDevice.ActivityManagerImpl.MoveToBack();
            return true;
        }

        /// <summary>
        /// No dialog is shown: every permission is granted or denied together by the host's
        /// GrantPermissions setting and the answer is posted to the main looper, whereas Android
        /// asks the user in a system dialog.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = Array.ConvertAll(permissions, p => HostDevice.GrantPermissions ? Permission.Granted : Permission.Denied);
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        /// <summary>
        /// Fixed at false; Android returns true when the user has denied the permission before
        /// without asking not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Starts a contextual action bar (finishing the current one); null if OnCreateActionMode refuses.</summary>
        public ActionMode StartActionMode(ActionMode.ICallback callback)
        {
            CurrentActionMode?.Finish();
            var mode = new ActionMode(this, callback);
            if (!mode.Start())
                return null;
            mode.Finished = () =>
            {
                if (CurrentActionMode == mode)
                    CurrentActionMode = null;
            };
            CurrentActionMode = mode;
            return mode;
        }

        /// <summary>Asks for the options menu to be built again (done on the main looper, as AppCompat does).</summary>
        public virtual void InvalidateOptionsMenu()
        {
            if (_menuInvalidated)
                return;
            _menuInvalidated = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _menuInvalidated = false;
                if (!IsDestroyed)
                    BuildOptionsMenu();
            });
        }

        internal void BuildOptionsMenu()
        {
            _optionsMenu ??= new Menu(this) { Callback = OnMenuItemSelected };
            foreach (var item in _optionsMenu.Items)
                if (item.IsActionViewExpanded)
                    item.CollapseQuietly();
            _optionsMenu.Clear();
            var show = OnCreatePanelMenu(_optionsMenu);
            OptionsMenuShown = show && OnPreparePanel(_optionsMenu);
        }

        internal virtual bool OnCreatePanelMenu(IMenu menu) => OnCreateOptionsMenu(menu);

        internal virtual bool OnPreparePanel(IMenu menu) => OnPrepareOptionsMenu(menu);

        /// <summary>An options-menu item was chosen (also the Up/Home button, item id android.R.id.home).</summary>
        public virtual bool OnMenuItemSelected(IMenuItem item) => OnOptionsItemSelected(item);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Back, as the back key does: by default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                e.StartTracking();
                _backTracking = true;
                return true;
            }

            return false;
        }

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && _backTracking && !e.IsCanceled)
            {
                _backTracking = false;
                OnBackPressed();
                return true;
            }

            return false;
        }

        internal void DispatchBackKey()
        {
            _backTracking = false;
            OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
            OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            _called = true;
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
            _called = true;
            Application?.Dispatch(c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
            _called = true;
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            var views = savedInstanceState.GetBundle("android:viewHierarchyState");
            if (views != null)
                Window.Decor.RestoreHierarchyState(ViewStates(views));
        }

        protected virtual void OnResume()
        {
            _called = true;
            Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPostResume()
        {
            _called = true;
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnPause()
        {
            _called = true;
            Application?.Dispatch(c => c.OnActivityPaused(this));
        }

        protected virtual void OnUserLeaveHint()
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
            var views = new Dictionary<int, IParcelable>();
            Window.Decor.SaveHierarchyState(views);
            var bundle = new Bundle();
            foreach (var pair in views)
                bundle.PutParcelable(pair.Key.ToString(System.Globalization.CultureInfo.InvariantCulture), pair.Value);
            outState.PutBundle("android:viewHierarchyState", bundle);
            Application?.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        }

        protected virtual void OnStop()
        {
            _called = true;
            Application?.Dispatch(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            _called = true;
            Application?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        internal void PerformCreate(Bundle savedState)
        {
            Call(() => OnCreate(savedState), "onCreate");
            State = LifecycleState.Created;
        }

        internal virtual void PerformStart(Bundle savedState, bool restart)
        {
            if (restart)
                Call(OnRestart, "onRestart");
            Call(OnStart, "onStart");
            State = LifecycleState.Started;
            if (!restart)
            {
                if (savedState != null)
                    OnRestoreInstanceState(savedState);
                OnPostCreate(savedState);
            }
        }

        internal void PerformResume()
        {
            Call(OnResume, "onResume");
            Call(OnPostResume, "onPostResume");
            State = LifecycleState.Resumed;
            if (!Window.Attached)
                Window.SetAttached(true);
            OnWindowFocusChanged(true);
            // As on Android, the options menu is built once; later resumes keep it.
            if (_optionsMenu == null)
                InvalidateOptionsMenu();
        }

        internal void PerformPause()
        {
            OnWindowFocusChanged(false);
            Call(OnPause, "onPause");
            State = LifecycleState.Paused;
        }

        internal void PerformStop(bool saveState)
        {
            Call(OnStop, "onStop");
            State = LifecycleState.Stopped;
            if (saveState)
            {
                var outState = new Bundle();
                OnSaveInstanceState(outState);
                SavedState = outState;
            }
        }

        internal void PerformDestroy()
        {
            CurrentActionMode?.Finish();
            Call(OnDestroy, "onDestroy");
            State = LifecycleState.Destroyed;
            IsDestroyed = true;
            Window.SetAttached(false);
            lock (HostDevice.Dialogs)
                foreach (var leaked in HostDevice.Dialogs.Where(d => d.IsShowing && d.OwnerActivity == this).ToList())
                    leaked.Hide();
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        internal virtual void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        private void Call(Action callback, string name)
        {
            _called = false;
            callback();
            if (!_called)
                throw new SuperNotCalledException("Activity " + GetType().FullName + " did not call through to super." + name + "()");
        }

        private static Dictionary<int, IParcelable> ViewStates(Bundle bundle)
        {
            var map = new Dictionary<int, IParcelable>();
            foreach (var key in bundle.KeySet())
                map[int.Parse(key, System.Globalization.CultureInfo.InvariantCulture)] = bundle.GetParcelable(key) as IParcelable;
            return map;
        }

        internal enum LifecycleState
        {
            Initialized,
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed
        }

        /// <summary>The activity's inflater: &lt;fragment&gt; tags go to its support fragment manager.</summary>
        private sealed class ActivityLayoutInflater : LayoutInflater
        {
            internal ActivityLayoutInflater(Context context) : base(context)
            {
            }
        }
    }
}
