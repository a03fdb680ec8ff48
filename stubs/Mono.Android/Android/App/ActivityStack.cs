// Stand-in for Mono.Android (Android host): the activity manager. Starting or finishing an activity is queued on the
// main looper and then runs the lifecycle of the activities involved (launch modes, results, other apps' intents).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    internal sealed class ActivityStack
    {
        private readonly List<Activity> _stack = new List<Activity>();

        internal IReadOnlyList<Activity> Activities => _stack.ToList();

        internal Activity Top => _stack.LastOrDefault();

        /// <summary>The activity waiting for another app's answer (and its request code).</summary>
        internal (Activity Caller, int RequestCode)? PendingExternal { get; private set; }

        internal void Start(Context from, Intent intent, int requestCode, object unused)
        {
            var caller = from as Activity;
            var type = intent.ComponentType;
            if (type == null && intent.Action == Intent.ActionMain && intent.HasCategory(Intent.CategoryLauncher) && intent.Package == HostDevice.PackageName)
                type = HostDevice.FindLauncherActivity();
            type ??= HostDevice.FindActivity(intent);
            // An intent with no activity here is recorded as sent to another app instead of
            // failing; Android throws ActivityNotFoundException when nothing on the device
            // resolves it.
            if (type == null)
            {
                HostDevice.Record(HostDevice.StartedIntents, intent);
                if (requestCode >= 0 && caller != null)
                {
                    PendingExternal = (caller, requestCode);
                    Post(() =>
                    {
                        if (caller.State == Activity.LifecycleState.Resumed)
                            caller.PerformPause();
                        if (caller.State == Activity.LifecycleState.Paused)
                            caller.PerformStop(true);
                    });
                }

                return;
            }

            if (!typeof(Activity).IsAssignableFrom(type))
                throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName);
            Post(() => Launch(type, intent, requestCode >= 0 ? caller : null, requestCode));
        }

        internal void Finish(Activity activity) => Post(() => DoFinish(activity));

        internal void DestroyNow(Activity activity)
        {
            PendingExternal = null;
            Destroy(activity);
        }

        internal void MoveToBack() => Post(() =>
        {
            var top = Top;
            if (top?.State == Activity.LifecycleState.Resumed)
            {
                top.PerformPause();
                top.PerformStop(true);
            }
        });

        internal void AnswerExternal(Result result, Intent data)
        {
            if (PendingExternal is not { } pending)
                return;
            PendingExternal = null;
            Post(() =>
            {
                var caller = pending.Caller;
                if (caller.IsDestroyed)
                    return;
                if (caller.State == Activity.LifecycleState.Stopped)
                    caller.PerformStart(null, true);
                caller.DispatchActivityResult(pending.RequestCode, result, data);
                if (caller == Top && caller.State != Activity.LifecycleState.Resumed)
                    caller.PerformResume();
            });
        }

        private void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            // SingleInstance is handled like SingleTask within this one stack; Android gives a
            // singleInstance activity a task of its own, and places singleTask ones by task
            // affinity.
            var singleTask = attr?.LaunchMode is LaunchMode.SingleTask or LaunchMode.SingleInstance;
            var singleTop = attr?.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            if (intent.Flags.HasFlag(ActivityFlags.NewTask) && intent.Flags.HasFlag(ActivityFlags.ClearTask))
            {
                if (Top?.State == Activity.LifecycleState.Resumed)
                    Top.PerformPause();
                foreach (var a in _stack.AsEnumerable().Reverse().ToList())
                    Destroy(a);
            }

            var existing = _stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (existing != null && (singleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop) || (singleTop && existing == Top)))
            {
                var reuse = singleTask || singleTop;
                var removed = _stack.Skip(_stack.IndexOf(existing) + (reuse ? 1 : 0)).Reverse().ToList();
                if (Top?.State == Activity.LifecycleState.Resumed)
                    Top.PerformPause();
                foreach (var a in removed)
                    Destroy(a);
                if (reuse)
                {
                    existing.PerformNewIntent(intent);
                    if (existing.State == Activity.LifecycleState.Stopped)
                        existing.PerformStart(null, true);
                    existing.PerformResume();
                    return;
                }
            }

            var previous = Top;
            var activity = (Activity)HostDevice.Create(type);
            activity.Intent = intent;
            activity.ResultTo = caller;
            activity.RequestCode = requestCode;
            if (previous?.State == Activity.LifecycleState.Resumed)
                previous.PerformPause();
            _stack.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing)
            {
                _stack.Remove(activity);
                activity.PerformDestroy();
                if (previous != null && previous.State == Activity.LifecycleState.Paused)
                    previous.PerformResume();
                return;
            }

            activity.PerformStart(null, false);
            activity.PerformResume();
            if (previous != null && previous.State == Activity.LifecycleState.Paused)
            {
                previous.PerformStop(!previous.IsFinishing);
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    previous.Finish();
            }
        }

        private void DoFinish(Activity activity)
        {
            if (!_stack.Contains(activity))
                return;
            var wasTop = activity == Top;
            if (activity.State == Activity.LifecycleState.Resumed)
                activity.PerformPause();
            _stack.Remove(activity);
            if (wasTop && Top is { } next)
            {
                if (next.State == Activity.LifecycleState.Stopped)
                    next.PerformStart(null, true);
                if (activity.ResultTo == next && activity.RequestCode >= 0)
                    next.DispatchActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                if (PendingExternal?.Caller != next)
                    next.PerformResume();
            }
            else if (activity.ResultTo is { IsDestroyed: false } resultTo && activity.RequestCode >= 0)
            {
                resultTo.DispatchActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }

            Destroy(activity);
        }

        private void Destroy(Activity activity)
        {
            _stack.Remove(activity);
            activity.IsFinishing = true;
            if (activity.State == Activity.LifecycleState.Resumed)
                activity.PerformPause();
            if (activity.State is Activity.LifecycleState.Paused or Activity.LifecycleState.Started or Activity.LifecycleState.Created)
                activity.PerformStop(false);
            if (!activity.IsDestroyed)
                activity.PerformDestroy();
        }

        private static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);
    }
}
