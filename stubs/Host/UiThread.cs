// The phone's UI thread: one thread that runs the posted work in order, with a synchronization
// context so awaits come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace WELVANOR.Host
{
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        long lastBusy = Environment.TickCount64;
        int running;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Errors of the app's work are reported here instead of ending the thread.</summary>
        public event Action<Exception> Error;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref running, 1);
                try { action(); }
                catch (Exception e) { Error?.Invoke(e); }
                finally
                {
                    Interlocked.Exchange(ref lastBusy, Environment.TickCount64);
                    Interlocked.Exchange(ref running, 0);
                }
            }
        }

        public void Post(Action action) => queue.Add(action);

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) d(state);
            else Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the function on the UI thread and waits for its task.</summary>
        public T Invoke<T>(Func<Task<T>> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try { done.SetResult(await func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public T Invoke<T>(Func<T> func) => IsCurrent ? func() : Invoke(() => Task.FromResult(func()));

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        public void InvokeAsync(Func<Task> func) => Invoke(async () => { await func(); return true; });

        /// <summary>Waits until the thread has had nothing to do for the quiet time, or the limit passes.</summary>
        public void WaitIdle(int quietMilliseconds = 300, int limitMilliseconds = 5000)
        {
            var start = Environment.TickCount64;
            while (Environment.TickCount64 - start < limitMilliseconds)
            {
                if (queue.Count == 0 && Volatile.Read(ref running) == 0 && Environment.TickCount64 - Interlocked.Read(ref lastBusy) >= quietMilliseconds)
                    return;
                Thread.Sleep(20);
            }
        }
    }
}
