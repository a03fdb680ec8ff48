// Stand-in for Mono.Android (Android host): Looper/Handler - a queue of work run on the main (host) thread when the host pumps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        private static Looper _current;

        private readonly List<Item> _queue = new List<Item>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _seq;

        private Looper(Thread thread)
        {
            Thread = thread;
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public static Looper MyLooper() => _current;

        /// <summary>
        /// A repeat call keeps the existing looper, whereas Android's prepare throws a
        /// RuntimeException.
        /// </summary>
        public static void Prepare() => _current ??= new Looper(Thread.CurrentThread);

        /// <summary>Makes the calling thread the main (UI) thread.</summary>
        public static void PrepareMainLooper()
        {
            Prepare();
            // Each call replaces the main looper with the caller's, whereas Android throws
            // IllegalStateException when it was already prepared.
            MainLooper = _current;
        }

        internal long Now => _clock.ElapsedMilliseconds;

        internal void Enqueue(Action action, long delayMillis, object owner)
        {
            lock (_queue)
            {
                var item = new Item { Due = Now + Math.Max(0, delayMillis), Seq = _seq++, Action = action, Owner = owner };
                var index = _queue.FindIndex(i => i.Due > item.Due);
                _queue.Insert(index < 0 ? _queue.Count : index, item);
                Monitor.PulseAll(_queue);
            }
        }

        internal void Remove(Predicate<(Action Action, object Owner)> match)
        {
            lock (_queue)
                _queue.RemoveAll(i => match((i.Action, i.Owner)));
        }

        internal bool HasPending
        {
            get
            {
                lock (_queue)
                    return _queue.Count > 0;
            }
        }

        /// <summary>
        /// Runs queued work on the calling thread: everything due now, then whatever arrives or falls due while the
        /// queue has not been quiet for quietMillis. Returns the number of items run.
        /// </summary>
        internal int RunPending(int quietMillis)
        {
            var ran = 0;
            var idleUntil = Now + quietMillis;
            while (true)
            {
                Item next = null;
                lock (_queue)
                {
                    var now = Now;
                    if (_queue.Count > 0 && _queue[0].Due <= now)
                    {
                        next = _queue[0];
                        _queue.RemoveAt(0);
                    }
                    else
                    {
                        if (now >= idleUntil)
                            return ran;
                        var wake = _queue.Count > 0 ? Math.Min(_queue[0].Due, idleUntil) : idleUntil;
                        Monitor.Wait(_queue, (int)Math.Max(1, wake - now));
                        continue;
                    }
                }

                AndroidEnvironment.Run(next.Action);
                ran++;
                idleUntil = Now + quietMillis;
            }
        }

        private sealed class Item
        {
            public long Due;
            public long Seq;
            public Action Action;
            public object Owner;
        }
    }

    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// With no looper on this thread it falls back to the main looper, where Android's
        /// parameterless Handler throws.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
        }

        public Looper Looper { get; }

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, delayMillis, (this, (object)action));
            // Always true here; Android returns false when the looper is quitting.
            return true;
        }

        public void RemoveCallbacks(Action action) => Looper.Remove(i => i.Owner is (Handler h, object a) && h == this && Equals(a, action));

        /// <summary>
        /// The token is ignored, so all of this handler's posts go; on Android a non-null token
        /// removes only messages carrying it.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Looper.Remove(i => i.Owner is (Handler h, object) && h == this);
    }

    /// <summary>The SynchronizationContext of the main thread: Post queues on the main looper.</summary>
    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;

        internal LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0, null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }

            using var done = new ManualResetEventSlim();
            Exception error = null;
            _looper.Enqueue(() =>
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            }, 0, null);
            done.Wait();
            if (error != null)
                throw error;
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
