// Stands in for Android.OS (Looper, Handler, Bundle, Build) and ReactiveUI's Android HandlerScheduler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// The one main looper: a queue of work run on the thread that pumps it (the device stand-in's).
    /// Any thread may post; only the pump methods run work.
    /// </summary>
    public sealed class Looper
    {
        internal sealed class Message
        {
            public DateTime Due;
            public Action Work;
        }

        private readonly object gate = new object();
        private readonly List<Message> queue = new List<Message>();
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => MainLooper.IsCurrentThread ? MainLooper : null;

        /// <summary>
        /// Makes the calling thread the main thread (the first pump does so too).
        /// </summary>
        public static void PrepareMainLooper() => MainLooper.Thread = System.Threading.Thread.CurrentThread;

        public System.Threading.Thread Thread { get; private set; }

        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        internal void Enqueue(Action work, long delayMillis)
        {
            lock (gate)
            {
                var message = new Message { Due = DateTime.UtcNow.AddMilliseconds(Math.Max(0, delayMillis)), Work = work };
                var index = queue.FindIndex(m => m.Due > message.Due);
                queue.Insert(index < 0 ? queue.Count : index, message);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs the work that is due now, and what it posts that is due at once; returns how many ran.
        /// An exception thrown by the work comes out here (the app crashed).
        /// </summary>
        public int RunPending()
        {
            Thread = Thread ?? System.Threading.Thread.CurrentThread;
            var ran = 0;
            while (true)
            {
                Message message;
                lock (gate)
                {
                    if (queue.Count == 0 || queue[0].Due > DateTime.UtcNow)
                        return ran;
                    message = queue[0];
                    queue.RemoveAt(0);
                }
                message.Work();
                ran++;
            }
        }

        /// <summary>
        /// Runs work as it falls due for this long (wall clock), including work other threads post.
        /// </summary>
        public void Run(TimeSpan duration) => Loop(DateTime.UtcNow + duration, null);

        /// <summary>
        /// Runs work until none has run for <paramref name="quiet"/> (so replies from other threads
        /// that arrive within it are handled), or until <paramref name="timeout"/> has passed.
        /// </summary>
        public void RunUntilIdle(TimeSpan quiet, TimeSpan timeout) => Loop(DateTime.UtcNow + timeout, quiet);

        private void Loop(DateTime end, TimeSpan? quiet)
        {
            var lastWork = DateTime.UtcNow;
            while (true)
            {
                if (RunPending() > 0)
                    lastWork = DateTime.UtcNow;
                var now = DateTime.UtcNow;
                var stop = quiet.HasValue && lastWork + quiet.Value < end ? lastWork + quiet.Value : end;
                if (now >= stop)
                    return;
                lock (gate)
                {
                    var wait = stop - now;
                    if (queue.Count > 0 && queue[0].Due - now < wait)
                        wait = queue[0].Due - now;
                    if (wait > TimeSpan.Zero)
                        Monitor.Wait(gate, wait);
                }
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) => Looper = looper;

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            Looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, delayMillis);
            return true;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void PutString(string key, string value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutDouble(string key, double value) => values[key] = value;
        internal void Put(string key, object value) => values[key] = value;
        public string GetString(string key) => Get<string>(key, null);
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key, defaultValue);
        public int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public void Remove(string key) => values.Remove(key);
        public int Size() => values.Count;

        // As on Android, a value of another type reads as the default.
        private T Get<T>(string key, T defaultValue) => values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;

        public override string ToString() =>
            "Bundle[{" + string.Join(", ", values.Select(kv => kv.Key + "=" + Format(kv.Value))) + "}]";

        private static string Format(object value) =>
            value is string[] array ? "[" + string.Join(", ", array) + "]" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public enum BuildVersionCodes
    {
        N = 24,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace ReactiveUI
{
    using Android.OS;

    /// <summary>
    /// Runs Rx work on a looper: at once when already on the looper's thread, else posted to it.
    /// The device stand-in sets RxApp.MainThreadScheduler to MainThreadScheduler.
    /// </summary>
    public class HandlerScheduler : IScheduler
    {
        private readonly Handler handler;
        public HandlerScheduler(Handler handler) => this.handler = handler;
        public static IScheduler MainThreadScheduler { get; } = new HandlerScheduler(new Handler(Looper.MainLooper));
        public DateTimeOffset Now => DateTimeOffset.Now;

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) =>
            handler.Looper.IsCurrentThread ? action(this, state) : Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var cancelled = false;
            var inner = new SerialDisposable();
            handler.PostDelayed(() =>
            {
                if (!cancelled)
                    inner.Disposable = action(this, state);
            }, (long)dueTime.TotalMilliseconds);
            return new CompositeDisposable(Disposable.Create(() => cancelled = true), inner);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, dueTime - Now, action);
    }
}
