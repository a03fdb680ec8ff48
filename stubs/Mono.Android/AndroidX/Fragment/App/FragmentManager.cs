// Stand-in for AndroidX.Fragment (Android host): FragmentManager and FragmentTransaction. Committed transactions
// run on the main looper (or at once with CommitNow/ExecutePendingTransactions), really add/replace/remove/hide the
// fragments, put their views into the container views and keep a back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentFactory : Java.Lang.Object
    {
        /// <summary>Creates a fragment from its Java class name ([Register] name or .NET full name) with its default constructor.</summary>
        public virtual Fragment Instantiate(Java.Lang.ClassLoader classLoader, string className)
        {
            var type = (classLoader ?? Java.Lang.ClassLoader.SystemClassLoader).LoadManagedType(className);
            if (type == null || !typeof(Fragment).IsAssignableFrom(type))
                throw new Fragment.InstantiationException("Unable to instantiate fragment " + className + ": make sure class name exists");
            return (Fragment)Android.App.HostDevice.Create(type);
        }
    }

    public partial class Fragment
    {
        public class InstantiationException : Java.Lang.RuntimeException
        {
            public InstantiationException(string message) : base(message)
            {
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<Fragment> _active = new List<Fragment>();
        private readonly List<BackStackRecord> _backStack = new List<BackStackRecord>();
        private readonly List<BackStackRecord> _pending = new List<BackStackRecord>();
        private readonly List<IOnBackStackChangedListener> _listeners = new List<IOnBackStackChangedListener>();
        private FragmentFactory _factory;
        private bool _executing;
        private bool _scheduled;
        private int _nextId;

        internal FragmentManager(FragmentActivity host)
        {
            _hostActivity = host;
        }

        internal FragmentManager(Fragment parent)
        {
            Parent = parent;
        }

        private readonly FragmentActivity _hostActivity;

        internal FragmentActivity HostActivity => Parent != null ? Parent.Activity : _hostActivity;

        internal Fragment Parent { get; }

        internal int State { get; private set; }

        public FragmentFactory FragmentFactory
        {
            get => _factory ?? Parent?.Manager?.FragmentFactory ?? DefaultFactory;
            set => _factory = value;
        }

        private static readonly FragmentFactory DefaultFactory = new FragmentFactory();

        public IList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Always false here; AndroidX reports true once the host's state is saved, and Commit then
        /// throws.
        /// </summary>
        public bool IsStateSaved => false;

        public IBackStackEntry GetBackStackEntryAt(int index) => _backStack[index];

        public FragmentTransaction BeginTransaction() => new BackStackRecord(this);

        public Fragment FindFragmentById(int id) =>
            _added.LastOrDefault(f => f.ContainerId == id) ?? _active.LastOrDefault(f => f.ContainerId == id);

        public Fragment FindFragmentByTag(string tag) =>
            tag == null ? null : _added.LastOrDefault(f => f.Tag == tag) ?? _active.LastOrDefault(f => f.Tag == tag);

        public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) => _listeners.Add(listener);

        public void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener) => _listeners.Remove(listener);

        /// <summary>Runs the committed transactions now; true if there were any.</summary>
        public bool ExecutePendingTransactions()
        {
            // A nested call returns false here, while AndroidX throws an IllegalStateException
            // when transactions are already executing.
            if (_executing || _pending.Count == 0)
                return false;
            _executing = true;
            try
            {
                while (_pending.Count > 0)
                {
                    var record = _pending[0];
                    _pending.RemoveAt(0);
                    Execute(record, false);
                }
            }
            finally
            {
                _executing = false;
            }

            return true;
        }

        public void PopBackStack() => Enqueue(new PopRecord(this, null, -1, 0));

        public void PopBackStack(string name, int flags) => Enqueue(new PopRecord(this, name, -1, flags));

        /// <summary>
        /// A negative id pops the top entry here; AndroidX throws IllegalArgumentException for a
        /// negative id.
        /// </summary>
        public void PopBackStack(int id, int flags) => Enqueue(new PopRecord(this, null, id, flags));

        public bool PopBackStackImmediate() => PopBackStackImmediate(null, -1, 0);

        public bool PopBackStackImmediate(string name, int flags) => PopBackStackImmediate(name, -1, flags);

        public bool PopBackStackImmediate(int id, int flags) => PopBackStackImmediate(null, id, flags);

        private bool PopBackStackImmediate(string name, int id, int flags)
        {
            ExecutePendingTransactions();
            return PopInternal(name, id, flags);
        }

        internal int Enqueue(BackStackRecord record)
        {
            if (IsDestroyed)
                throw new Java.Lang.IllegalStateException("FragmentManager has been destroyed");
            if (record.AddToBackStackFlag)
                record.Id = _nextId++;
            _pending.Add(record);
            Schedule();
            return record.AddToBackStackFlag ? record.Id : -1;
        }

        internal void CommitNow(BackStackRecord record)
        {
            if (record.AddToBackStackFlag)
                throw new Java.Lang.IllegalStateException("This transaction is already being added to the back stack");
            if (_executing)
                throw new Java.Lang.IllegalStateException("FragmentManager is already executing transactions");
            // Pending transactions run first here; AndroidX's commitNow runs only this transaction
            // and leaves earlier commits pending.
            ExecutePendingTransactions();
            _executing = true;
            try
            {
                Execute(record, false);
            }
            finally
            {
                _executing = false;
            }
        }

        private void Schedule()
        {
            if (_scheduled)
                return;
            _scheduled = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _scheduled = false;
                ExecutePendingTransactions();
            });
        }

        private void Execute(BackStackRecord record, bool pop)
        {
            if (record is PopRecord popRecord)
            {
                PopInternal(popRecord.Name, popRecord.PopId, popRecord.Flags);
                return;
            }

            var affected = new List<Fragment>();
            foreach (var op in record.Ops)
            {
                var f = op.Fragment;
                switch (op.Command)
                {
                    case Cmd.Add:
                        AddFragment(f, affected);
                        break;
                    case Cmd.Replace:
                        op.Removed.Clear();
                        foreach (var old in _added.Where(a => a.ContainerId == f.ContainerId && a != f).ToList())
                        {
                            op.Removed.Add(old);
                            RemoveFragment(old, affected);
                        }

                        AddFragment(f, affected);
                        break;
                    case Cmd.Remove:
                        RemoveFragment(f, affected);
                        break;
                    case Cmd.Hide:
                        SetHidden(f, true, affected);
                        break;
                    case Cmd.Show:
                        SetHidden(f, false, affected);
                        break;
                    case Cmd.Detach:
                        f.IsDetached = true;
                        RemoveFragment(f, affected);
                        break;
                    case Cmd.Attach:
                        f.IsDetached = false;
                        if (!_added.Contains(f))
                            AddFragment(f, affected);
                        break;
                }
            }

            if (record.AddToBackStackFlag)
                _backStack.Add(record);
            MoveAll(affected);
            if (record.AddToBackStackFlag)
                NotifyBackStack();
            foreach (var action in record.CommitRunnables)
                action();
        }

        private bool PopInternal(string name, int id, int flags)
        {
            if (_backStack.Count == 0)
                return false;
            int index;
            if (name == null && id < 0)
            {
                index = _backStack.Count - 1;
            }
            else
            {
                index = _backStack.FindLastIndex(r => name != null ? r.Name == name : r.Id == id);
                if (index < 0)
                    return false;
                if ((flags & PopBackStackInclusive) != 0)
                    while (index > 0 && (name != null ? _backStack[index - 1].Name == name : _backStack[index - 1].Id == id))
                        index--;
                else
                    index++;
            }

            if (index >= _backStack.Count)
                return false;
            var affected = new List<Fragment>();
            for (var i = _backStack.Count - 1; i >= index; i--)
            {
                var record = _backStack[i];
                _backStack.RemoveAt(i);
                foreach (var op in record.Ops.AsEnumerable().Reverse())
                {
                    var f = op.Fragment;
                    switch (op.Command)
                    {
                        case Cmd.Add:
                            RemoveFragment(f, affected);
                            break;
                        case Cmd.Replace:
                            RemoveFragment(f, affected);
                            foreach (var old in op.Removed)
                                AddFragment(old, affected);
                            break;
                        case Cmd.Remove:
                            AddFragment(f, affected);
                            break;
                        case Cmd.Hide:
                            SetHidden(f, false, affected);
                            break;
                        case Cmd.Show:
                            SetHidden(f, true, affected);
                            break;
                        case Cmd.Detach:
                            f.IsDetached = false;
                            AddFragment(f, affected);
                            break;
                        case Cmd.Attach:
                            f.IsDetached = true;
                            RemoveFragment(f, affected);
                            break;
                    }
                }
            }

            MoveAll(affected);
            NotifyBackStack();
            return true;
        }

        private void NotifyBackStack()
        {
            foreach (var listener in _listeners.ToArray())
                listener.OnBackStackChanged();
        }

        private void AddFragment(Fragment f, List<Fragment> affected)
        {
            if (_added.Contains(f))
                throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
            if (f.Manager != null && f.Manager != this)
                throw new Java.Lang.IllegalStateException("Fragment " + f + " is already attached to another FragmentManager");
            if (!_active.Contains(f))
                _active.Add(f);
            f.Manager = this;
            if (!f.IsDetached)
            {
                _added.Add(f);
                f.Added = true;
            }

            f.IsRemoving = false;
            affected.Add(f);
        }

        private void RemoveFragment(Fragment f, List<Fragment> affected)
        {
            _added.Remove(f);
            f.Added = false;
            f.IsRemoving = !f.IsDetached;
            affected.Add(f);
        }

        private void SetHidden(Fragment f, bool hidden, List<Fragment> affected)
        {
            if (f.IsHidden == hidden)
                return;
            f.IsHidden = hidden;
            if (f.View != null)
                f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged(hidden);
            affected.Add(f);
        }

        private void MoveAll(List<Fragment> affected)
        {
            var menuChanged = false;
            foreach (var f in affected.Distinct().OrderBy(f => f.Added ? 1 : 0).ToList())
            {
                MoveToState(f, TargetState(f));
                menuChanged |= f.HasOptionsMenu;
            }

            if (menuChanged)
                HostActivity?.InvalidateOptionsMenu();
        }

        private int TargetState(Fragment f)
        {
            var max = Math.Min(State, f.MaxState);
            if (f.IsDetached)
                max = Math.Min(max, Fragment.Created);
            else if (!f.Added)
                max = Math.Min(max, InBackStack(f) ? Fragment.Created : Fragment.Initializing);
            return max;
        }

        private bool InBackStack(Fragment f) => _backStack.Any(r => r.Ops.Any(o => o.Fragment == f || o.Removed.Contains(f)));

        internal void SetMaxState(Fragment f, int max)
        {
            f.MaxState = max;
            if (_active.Contains(f))
                MoveToState(f, TargetState(f));
        }

        internal void MoveToState(Fragment f, int target)
        {
            Android.Runtime.AndroidEnvironment.Run(() => Move(f, target));
        }

        private void Move(Fragment f, int target)
        {
            var saved = f.SavedState;
            if (f.State < target)
            {
                if (f.State < Fragment.Created)
                {
                    f.Manager = this;
                    f.Call(() => f.OnAttach(HostActivity), "onAttach");
                    f.Call(() => f.OnCreate(saved), "onCreate");
                    f.State = Fragment.Created;
                    f.ChildManagerOrNull?.DispatchState(Fragment.Created);
                }

                if (f.State < Fragment.ViewCreated && target >= Fragment.ViewCreated)
                    CreateView(f, saved);
                if (f.State < Fragment.ActivityCreated && target >= Fragment.ActivityCreated)
                {
                    f.PerformActivityCreated(saved);
                    f.State = Fragment.ActivityCreated;
                    f.ChildManagerOrNull?.DispatchState(Fragment.ActivityCreated);
                }

                if (f.State < Fragment.Started && target >= Fragment.Started)
                {
                    f.PerformStart();
                    f.State = Fragment.Started;
                    f.ChildManagerOrNull?.DispatchState(Fragment.Started);
                }

                if (f.State < Fragment.Resumed && target >= Fragment.Resumed)
                {
                    f.Call(f.OnResume, "onResume");
                    f.State = Fragment.Resumed;
                    f.ChildManagerOrNull?.DispatchState(Fragment.Resumed);
                }

                return;
            }

            if (f.State > Fragment.Started && target <= Fragment.Started)
            {
                f.ChildManagerOrNull?.DispatchState(Fragment.Started);
                f.Call(f.OnPause, "onPause");
                f.State = Fragment.Started;
            }

            if (f.State > Fragment.ActivityCreated && target <= Fragment.ActivityCreated)
            {
                f.ChildManagerOrNull?.DispatchState(Fragment.ActivityCreated);
                f.PerformStop();
                f.State = Fragment.ActivityCreated;
            }

            if (f.State > Fragment.Created && target <= Fragment.Created)
            {
                f.ChildManagerOrNull?.DispatchState(Fragment.Created);
                if (f.View != null)
                    f.View.SaveHierarchyState(f.SavedViewState = new Dictionary<int, IParcelable>());
                f.PerformDestroyView();
                var view = f.View;
                if (view?.Parent is ViewGroup parent)
                    parent.RemoveView(view);
                f.View = null;
                f.State = Fragment.Created;
            }

            if (f.State > Fragment.Initializing && target <= Fragment.Initializing)
            {
                f.ChildManagerOrNull?.DispatchState(Fragment.Initializing);
                f.Call(f.OnDestroy, "onDestroy");
                f.Call(f.OnDetach, "onDetach");
                f.State = Fragment.Initializing;
                _active.Remove(f);
                f.Manager = null;
            }
        }

        private void CreateView(Fragment f, Bundle saved)
        {
            ViewGroup container = null;
            if (f.ContainerId != 0 && !f.FromLayout)
            {
                container = FindContainer(f.ContainerId) as ViewGroup;
                if (container == null)
                {
                    var name = Android.Content.Res.ResourceTable.TryGetName(f.ContainerId, out _, out var n, out _) ? n : "unknown";
                    throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + name + ") for fragment " + f);
                }
            }

            var view = f.PerformCreateView(container, saved);
            f.View = view;
            f.State = Fragment.ViewCreated;
            if (view == null)
                return;
            if (container != null && view.Parent == null)
                container.AddView(view);
            if (f.IsHidden)
                view.Visibility = ViewStates.Gone;
            f.OnViewCreated(view, saved);
        }

        private View FindContainer(int id) => Parent != null ? Parent.View?.FindViewById(id) : HostActivity?.FindViewById(id);

        /// <summary>A &lt;fragment class="..."&gt; in a layout: the fragment is created, added and given its view at once.</summary>
        internal View CreateFragmentFromLayout(string className, int id, string tag, ViewGroup parent, Context context, IAttributeSet attrs)
        {
            // With neither an id nor a tag, a new fragment is made each time, and a fragment found
            // by id or tag is reused; AndroidX throws IllegalArgumentException when the tag, the
            // id and the parent's id are all missing, and throws when the fragment found already
            // came from a layout.
            var existing = id != 0 ? FindFragmentById(id) : FindFragmentByTag(tag);
            var f = existing ?? FragmentFactory.Instantiate(Java.Lang.ClassLoader.SystemClassLoader, className);
            if (existing == null)
            {
                f.FromLayout = true;
                f.ContainerId = id != 0 ? id : parent?.Id ?? 0;
                f.Tag = tag;
                _active.Add(f);
                _added.Add(f);
                f.Added = true;
                f.Manager = this;
            }

            MoveToState(f, Math.Max(Fragment.ViewCreated, TargetState(f)));
            if (f.View == null)
                throw new Java.Lang.IllegalStateException("Fragment " + className + " did not create a view.");
            if (id != 0)
                f.View.Id = id;
            return f.View;
        }

        /// <summary>The host (activity or parent fragment) reached a state: pending transactions run and the fragments follow.</summary>
        internal void DispatchState(int state)
        {
            State = state;
            if (state >= Fragment.ActivityCreated)
                ExecutePendingTransactions();
            var list = state > Fragment.Initializing ? _added.ToList() : _active.ToList();
            foreach (var f in list)
                MoveToState(f, TargetState(f));
            if (state == Fragment.Initializing)
            {
                foreach (var f in _active.ToList())
                    MoveToState(f, Fragment.Initializing);
                // Only the activity's manager is marked destroyed here; AndroidX also marks a
                // child manager destroyed when its parent fragment is destroyed, after which
                // commits to it throw.
                IsDestroyed = Parent == null;
            }
        }

        internal void SaveAllState(Bundle outState)
        {
            foreach (var f in _active.Where(f => f.State >= Fragment.Created).ToList())
            {
                var bundle = new Bundle();
                f.OnSaveInstanceState(bundle);
                f.ChildManagerOrNull?.SaveAllState(bundle);
                f.SavedState = bundle;
                outState.PutBundle("android:fragment:" + (f.Tag ?? f.ContainerId.ToString()), bundle);
            }
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            var show = false;
            foreach (var f in _added.Where(f => f.State >= Fragment.Created && !f.IsHidden).ToList())
            {
                if (f.HasOptionsMenu && f.MenuVisibility)
                {
                    show = true;
                    f.OnCreateOptionsMenu(menu, inflater);
                }

                show |= f.ChildManagerOrNull?.DispatchCreateOptionsMenu(menu, inflater) == true;
            }

            return show;
        }

        internal bool DispatchPrepareOptionsMenu(IMenu menu)
        {
            var show = false;
            foreach (var f in _added.Where(f => f.State >= Fragment.Created && !f.IsHidden).ToList())
            {
                if (f.HasOptionsMenu && f.MenuVisibility)
                {
                    show = true;
                    f.OnPrepareOptionsMenu(menu);
                }

                show |= f.ChildManagerOrNull?.DispatchPrepareOptionsMenu(menu) == true;
            }

            return show;
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item)
        {
            foreach (var f in _added.Where(f => f.State >= Fragment.Created && !f.IsHidden).ToList())
            {
                if (f.HasOptionsMenu && f.MenuVisibility && f.OnOptionsItemSelected(item))
                    return true;
                if (f.ChildManagerOrNull?.DispatchOptionsItemSelected(item) == true)
                    return true;
            }

            return false;
        }

        internal Fragment FindActive(Func<Fragment, bool> match) =>
            _active.FirstOrDefault(match) ?? _active.Select(f => f.ChildManagerOrNull?.FindActive(match)).FirstOrDefault(f => f != null);

        public interface IOnBackStackChangedListener : IJavaObject
        {
            void OnBackStackChanged();
        }

        public interface IBackStackEntry : IJavaObject
        {
            int Id { get; }

            string Name { get; }
        }

        internal enum Cmd
        {
            Add,
            Replace,
            Remove,
            Hide,
            Show,
            Detach,
            Attach
        }

        internal sealed class Op
        {
            public Cmd Command;
            public Fragment Fragment;
            public readonly List<Fragment> Removed = new List<Fragment>();
        }

        private sealed class PopRecord : BackStackRecord
        {
            public PopRecord(FragmentManager manager, string name, int id, int flags) : base(manager)
            {
                Name = name;
                PopId = id;
                Flags = flags;
            }

            public int PopId { get; }

            public int Flags { get; }
        }
    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(Fragment fragment, string tag);

        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);

        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);

        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);

        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);

        public abstract FragmentTransaction Remove(Fragment fragment);

        public abstract FragmentTransaction Hide(Fragment fragment);

        public abstract FragmentTransaction Show(Fragment fragment);

        public abstract FragmentTransaction Detach(Fragment fragment);

        public abstract FragmentTransaction Attach(Fragment fragment);

        public abstract FragmentTransaction AddToBackStack(string name);

        public abstract FragmentTransaction SetCustomAnimations(int enter, int exit);

        public abstract FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit);

        public abstract FragmentTransaction SetTransition(int transit);

        public abstract FragmentTransaction SetReorderingAllowed(bool reorderingAllowed);

        public abstract FragmentTransaction RunOnCommit(Action runnable);

        public abstract bool IsEmpty { get; }

        public abstract int Commit();

        public abstract int CommitAllowingStateLoss();

        public abstract void CommitNow();

        public abstract void CommitNowAllowingStateLoss();
    }

    internal class BackStackRecord : FragmentTransaction, FragmentManager.IBackStackEntry
    {
        private readonly FragmentManager _manager;
        private bool _committed;

        internal BackStackRecord(FragmentManager manager)
        {
            _manager = manager;
        }

        internal List<FragmentManager.Op> Ops { get; } = new List<FragmentManager.Op>();

        internal List<Action> CommitRunnables { get; } = new List<Action>();

        internal bool AddToBackStackFlag { get; private set; }

        public int Id { get; internal set; } = -1;

        public string Name { get; protected set; }

        /// <summary>The enter/exit/popEnter/popExit animations asked for (kept; nothing is animated).</summary>
        internal int[] Animations { get; private set; }

        public override bool IsEmpty => Ops.Count == 0;

        public override FragmentTransaction Add(Fragment fragment, string tag) => DoAdd(0, fragment, tag, FragmentManager.Cmd.Add);

        public override FragmentTransaction Add(int containerViewId, Fragment fragment) => DoAdd(containerViewId, fragment, null, FragmentManager.Cmd.Add);

        public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => DoAdd(containerViewId, fragment, tag, FragmentManager.Cmd.Add);

        public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            if (containerViewId == 0)
                throw new Java.Lang.IllegalArgumentException("Must use non-zero containerViewId");
            return DoAdd(containerViewId, fragment, tag, FragmentManager.Cmd.Replace);
        }

        public override FragmentTransaction Remove(Fragment fragment) => Op(FragmentManager.Cmd.Remove, fragment);

        public override FragmentTransaction Hide(Fragment fragment) => Op(FragmentManager.Cmd.Hide, fragment);

        public override FragmentTransaction Show(Fragment fragment) => Op(FragmentManager.Cmd.Show, fragment);

        public override FragmentTransaction Detach(Fragment fragment) => Op(FragmentManager.Cmd.Detach, fragment);

        public override FragmentTransaction Attach(Fragment fragment) => Op(FragmentManager.Cmd.Attach, fragment);

        public override FragmentTransaction AddToBackStack(string name)
        {
            AddToBackStackFlag = true;
            Name = name;
            return this;
        }

        public override FragmentTransaction SetCustomAnimations(int enter, int exit) => SetCustomAnimations(enter, exit, 0, 0);

        public override FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
        {
            Animations = new[] { enter, exit, popEnter, popExit };
            return this;
        }

        public override FragmentTransaction SetTransition(int transit) => this;

        /// <summary>
        /// Ignored here; in AndroidX a reordering-allowed transaction may be optimized together
        /// with other pending transactions and postponed.
        /// </summary>
        public override FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        public override FragmentTransaction RunOnCommit(Action runnable)
        {
            CommitRunnables.Add(runnable);
            return this;
        }

        public override int Commit() => CommitInternal();

        /// <summary>
        /// Same as Commit here, since state is never saved; in AndroidX, Commit throws after the
        /// state is saved and this one does not.
        /// </summary>
        public override int CommitAllowingStateLoss() => CommitInternal();

        public override void CommitNow()
        {
            MarkCommitted();
            _manager.CommitNow(this);
        }

        public override void CommitNowAllowingStateLoss() => CommitNow();

        private int CommitInternal()
        {
            MarkCommitted();
            return _manager.Enqueue(this);
        }

        private void MarkCommitted()
        {
            if (_committed)
                throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
        }

        private FragmentTransaction DoAdd(int containerViewId, Fragment fragment, string tag, FragmentManager.Cmd cmd)
        {
            if (tag != null)
            {
                if (fragment.Tag != null && fragment.Tag != tag)
                    throw new Java.Lang.IllegalStateException("Can't change tag of fragment " + fragment + ": was " + fragment.Tag + " now " + tag);
                fragment.Tag = tag;
            }

            if (containerViewId != 0)
            {
                if (fragment.ContainerId != 0 && fragment.ContainerId != containerViewId)
                    throw new Java.Lang.IllegalStateException("Can't change container ID of fragment " + fragment);
                fragment.ContainerId = containerViewId;
            }

            return Op(cmd, fragment);
        }

        private FragmentTransaction Op(FragmentManager.Cmd cmd, Fragment fragment)
        {
            Ops.Add(new FragmentManager.Op { Command = cmd, Fragment = fragment });
            return this;
        }
    }
}
