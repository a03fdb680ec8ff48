// Stand-in for Mono.Android (Android host): services, alarms, pending intents and the component attributes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
        RedeliverIntent = 3
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : ContextWrapper
    {
        protected Service() : base(HostDevice.Application)
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            AttachBaseContext(HostDevice.Application);
        }

        public Application Application => HostDevice.Application;

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy()
        {
        }

        public void StopSelf() => HostDevice.StopService(this);
    }

    public interface IBinder : IJavaObject
    {
    }

    /// <summary>Handles each start intent on a worker thread, one after another, then stops.</summary>
    public abstract class IntentService : Service
    {
        private readonly object _sync = new object();
        private Task _queue = Task.CompletedTask;
        private int _pending;

        protected IntentService(string name)
        {
            Name = name;
        }

        protected IntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Name { get; }

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            lock (_sync)
            {
                _pending++;
                // Each intent runs on a thread-pool thread after the previous one. If
                // OnHandleIntent throws, only that task faults and later intents still run; on
                // Android, an uncaught exception on the worker thread ends the process.
                _queue = _queue.ContinueWith(_ =>
                {
                    try
                    {
                        OnHandleIntent(intent);
                    }
                    finally
                    {
                        bool done;
                        lock (_sync)
                            done = --_pending == 0;
                        if (done)
                            new Handler(Looper.MainLooper).Post(StopSelf);
                    }
                }, TaskScheduler.Default);
            }

            return StartCommandResult.NotSticky;
        }

        protected abstract void OnHandleIntent(Intent intent);
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    /// <summary>An alarm set on the AlarmManager (recorded in HostDevice.Alarms; HostDevice.FireAlarm sends its intent).</summary>
    public sealed class Alarm
    {
        internal Alarm(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            Type = type;
            TriggerAtMillis = triggerAtMillis;
            IntervalMillis = intervalMillis;
            Operation = operation;
        }

        public AlarmType Type { get; }

        public long TriggerAtMillis { get; }

        /// <summary>0 for a one-off alarm.</summary>
        public long IntervalMillis { get; }

        public PendingIntent Operation { get; }

        public override string ToString() =>
            $"{DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).ToLocalTime():yyyy-MM-dd HH:mm:ss}" + (IntervalMillis > 0 ? $" every {TimeSpan.FromMilliseconds(IntervalMillis)}" : string.Empty) + " -> " + Operation;
    }

    public class AlarmManager : Java.Lang.Object
    {
        internal static readonly AlarmManager Instance = new AlarmManager();

        private AlarmManager()
        {
        }

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Add(new Alarm(type, triggerAtMillis, 0, operation));

        /// <summary>
        /// Records the same one-off alarm as Set. On Android, Set alarms are inexact from API 19
        /// and SetExact ones are not.
        /// </summary>
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, operation);

        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) =>
            Add(new Alarm(type, triggerAtMillis, intervalMillis, operation));

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) =>
            SetRepeating(type, triggerAtMillis, intervalMillis, operation);

        /// <summary>Removes the alarms whose pending intent matches (same kind and intent target/action).</summary>
        public void Cancel(PendingIntent operation)
        {
            lock (HostDevice.Alarms)
                HostDevice.Alarms.RemoveAll(a => a.Operation.Matches(operation));
        }

        private static void Add(Alarm alarm)
        {
            lock (HostDevice.Alarms)
            {
                HostDevice.Alarms.RemoveAll(a => a.Operation.Matches(alarm.Operation));
                HostDevice.Alarms.Add(alarm);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Kind _kind;
        private bool _sent;

        /// <summary>
        /// Each factory call makes a new object and only stores the flags, so NoCreate,
        /// UpdateCurrent and CancelCurrent change nothing here. Android reuses, updates or cancels
        /// a matching pending intent, and gives null for NoCreate when none exists.
        /// </summary>
        private PendingIntent(Context context, Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            _context = context;
            _kind = kind;
            RequestCode = requestCode;
            Intent = new Intent(intent);
            Flags = flags;
        }

        public Intent Intent { get; }

        public int RequestCode { get; }

        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, Kind.Activity, requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, Kind.Broadcast, requestCode, intent, flags);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, Kind.Service, requestCode, intent, flags);

        /// <summary>Does what the intent was made for: starts the activity or service, or sends the broadcast.</summary>
        public void Send()
        {
            if (_sent && Flags.HasFlag(PendingIntentFlags.OneShot))
                throw new CanceledException();
            _sent = true;
            switch (_kind)
            {
                case Kind.Activity:
                    HostDevice.ActivityManagerImpl.Start(_context, new Intent(Intent), -1, null);
                    break;
                case Kind.Broadcast:
                    HostDevice.SendBroadcast(_context, new Intent(Intent));
                    break;
                default:
                    HostDevice.StartService(new Intent(Intent));
                    break;
            }
        }

        /// <summary>
        /// Only marks the intent as sent, so a later Send throws only when OneShot is set; on
        /// Android a cancelled pending intent refuses every later send.
        /// </summary>
        public void Cancel() => _sent = true;

        /// <summary>
        /// Compares only kind, request code, action and managed component type; Android's intent
        /// matching also compares data, type, package and categories.
        /// </summary>
        internal bool Matches(PendingIntent other) =>
            other._kind == _kind && other.RequestCode == RequestCode && other.Intent.Action == Intent.Action && other.Intent.ComponentType == Intent.ComponentType;

        public override string ToString() => _kind + " " + Intent;

        private enum Kind
        {
            Activity,
            Broadcast,
            Service
        }

        public class CanceledException : Java.Lang.Exception
        {
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        internal static readonly ActivityManager Instance = new ActivityManager();

        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            // Reports the .NET process's GC view of memory, not device-wide figures as Android
            // does.
            var info = GC.GetGCMemoryInfo();
            outInfo.TotalMem = info.TotalAvailableMemoryBytes;
            outInfo.AvailMem = Math.Max(0, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
            outInfo.LowMemory = info.MemoryLoadBytes > info.HighMemoryLoadThresholdBytes;
        }

        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; }

            public long TotalMem { get; set; }

            public bool LowMemory { get; set; }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public bool Exported { get; set; }

        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool Debuggable { get; set; }

        public bool AllowBackup { get; set; }

        public bool LargeHeap { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }

        public string DataMimeType { get; set; }

        public int Priority { get; set; }
    }
}
