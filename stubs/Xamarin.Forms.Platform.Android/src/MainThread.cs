// Stand-in for the Android main (UI) thread and its looper, as the Forms Android platform uses them; this
// class itself is not in the real package.
//
// MainThread is a single-thread dispatcher: the thread that calls Run() becomes the main thread and runs
// the posted work one item at a time, in order, until Stop(). While it runs, a SynchronizationContext is
// installed on it, so an `await` that starts on the main thread continues on it (as on a device).
//   Run()                   run the queue on the calling thread until Stop() (returns then)
//   Post(Action)            queue work from any thread
//   InvokeAsync(...)        run an Action / Func<T> / Func<Task> / Func<Task<T>> on the main thread and
//                           get a task for its end (inline when already on the main thread)
//   Stop()                  end Run() after the work queued before it; later work is dropped
//   IsMainThread, IsRunning
//   UnhandledException      raised for an exception that escapes posted work (an async void handler,
//                           a timer tick ...); the loop goes on. With no handler a line "CRASH: ..." is
//                           shown on the headless screen.
//   Idle                    raised whenever the queue runs empty (the Forms platform lays out the screen then)
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainThread
    {
        private static readonly Action StopMarker = () => { };
        private static readonly object Gate = new object();
        private static BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread thread;
        private static int generation;

        public static event Action<Exception> UnhandledException;

        public static event Action Idle;

        public static bool IsMainThread => Thread.CurrentThread == thread;

        public static bool IsRunning => thread != null;

        /// <summary>Changes each time Run() ends; work tied to one run (timers) checks it.</summary>
        internal static int Generation => generation;

        public static void Run()
        {
            BlockingCollection<Action> work;
            lock (Gate)
            {
                if (thread != null)
                {
                    throw new InvalidOperationException("The main thread is running already.");
                }
                thread = Thread.CurrentThread;
                work = queue;
            }
            var previousContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
            try
            {
                while (true)
                {
                    if (!work.TryTake(out var action))
                    {
                        RunSafely(() => Idle?.Invoke());
                        action = work.Take();
                    }
                    if (action == StopMarker)
                    {
                        break;
                    }
                    RunSafely(action);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
                lock (Gate)
                {
                    thread = null;
                    queue = new BlockingCollection<Action>();
                    generation++;
                }
            }
        }

        public static void Post(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            lock (Gate)
            {
                queue.Add(action);
            }
        }

        public static void Stop() => Post(StopMarker);

        public static Task InvokeAsync(Action action) => InvokeAsync(() =>
        {
            action();
            return true;
        });

        public static Task<T> InvokeAsync<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Work()
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }
            if (IsMainThread)
            {
                Work();
            }
            else
            {
                Post(Work);
            }
            return done.Task;
        }

        public static Task InvokeAsync(Func<Task> func) => InvokeAsync(async () =>
        {
            await func();
            return true;
        });

        public static Task<T> InvokeAsync<T>(Func<Task<T>> func) => InvokeAsync<Task<T>>(func).Unwrap();

        private static void RunSafely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                var handlers = UnhandledException;
                if (handlers == null)
                {
                    global::Android.Runtime.HeadlessScreen.Show("CRASH: " + e.GetType().FullName + ": " + e.Message);
                }
                else
                {
                    handlers(e);
                }
            }
        }

        private sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                }
                else
                {
                    InvokeAsync(() => d(state)).GetAwaiter().GetResult();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
