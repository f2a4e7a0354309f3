// Stand-in for Android's main looper: the work that the app queues on its main thread (await continuations,
// Device.BeginInvokeOnMainThread, Device.StartTimer) waits here until the device's command loop runs it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Host
{
    public sealed class Looper : SynchronizationContext
    {
        class Timer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<Timer> timers = new List<Timer>();
        readonly AutoResetEvent posted = new AutoResetEvent(false);

        public Looper()
        {
            Thread = Thread.CurrentThread;
        }

        public Thread Thread { get; }

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (queue)
                queue.Enqueue((callback, state));
            posted.Set();
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                callback(state);
                return;
            }
            // The base SynchronizationContext.Send runs the callback on the calling thread. From
            // another thread, this one queues the callback and blocks until RunPending on the loop
            // thread has run it.
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { callback(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            // SynchronizationContext's own CreateCopy returns a new plain context; this one
            // returns itself, so a copy still posts to the same queue.
            return this;
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (queue)
                timers.Add(new Timer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
            posted.Set();
        }

        /// <summary>
        /// Runs the work queued so far and the timers that are due; false when there was none.
        /// </summary>
        internal bool RunPending()
        {
            int count;
            lock (queue)
                count = queue.Count;
            for (int i = 0; i < count; i++)
            {
                (SendOrPostCallback callback, object state) work;
                lock (queue)
                    work = queue.Dequeue();
                work.callback(work.state);
            }
            DateTime now = DateTime.UtcNow;
            List<Timer> due;
            lock (queue)
                due = timers.FindAll(timer => timer.Due <= now);
            foreach (Timer timer in due)
            {
                bool again = timer.Callback();
                lock (queue)
                {
                    if (again)
                        timer.Due = DateTime.UtcNow + timer.Interval;
                    else
                        timers.Remove(timer);
                }
            }
            return count > 0 || due.Count > 0;
        }

        /// <summary>
        /// Blocks until work is queued, the next timer is due or the time is up.
        /// </summary>
        internal void WaitForWork(TimeSpan longest)
        {
            TimeSpan wait = longest;
            lock (queue)
            {
                if (queue.Count > 0)
                    return;
                foreach (Timer timer in timers)
                {
                    if (timer.Due - DateTime.UtcNow < wait)
                        wait = timer.Due - DateTime.UtcNow;
                }
            }
            if (wait > TimeSpan.Zero)
                posted.WaitOne(wait);
        }
    }
}
