// Stand-in for Android's main (UI) thread and its looper (the Android OS cannot run here):
// one background thread runs posted actions in order. A SynchronizationContext on it posts
// back to the same loop, so an await in an async void handler resumes on the main thread.
// The screen program uses Run, RunAsync and WaitIdle to drive the app.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainThread
    {
        static readonly TimeSpan s_idleSettleTime = TimeSpan.FromMilliseconds(100);

        static readonly object s_lock = new object();
        static readonly Queue<Action> s_queue = new Queue<Action>();
        static readonly HashSet<Timer> s_timers = new HashSet<Timer>();
        static readonly MainThreadSynchronizationContext s_context = new MainThreadSynchronizationContext();
        static readonly Thread s_thread;

        static bool s_executing;
        static int s_pendingOperations;
        static int s_runningTimers;

        static MainThread()
        {
            s_thread = new Thread(Loop);
            s_thread.IsBackground = true;
            s_thread.Name = "main";
            s_thread.Start();
        }

        public static bool IsMainThread
        {
            get { return Thread.CurrentThread == s_thread; }
        }

        // Runs the action on the main loop and waits for it; exceptions are rethrown here.
        public static void Run(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (IsMainThread)
            {
                action();
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim(false))
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        // Starts the function on the main loop; the task completes when the function's task does.
        public static Task RunAsync(Func<Task> func)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                Task task;
                try
                {
                    task = func();
                }
                catch (Exception ex)
                {
                    result.SetException(ex);
                    return;
                }

                if (task == null)
                {
                    result.SetResult(true);
                    return;
                }

                OperationStarted();
                task.ContinueWith(t =>
                {
                    OperationCompleted();
                    if (t.IsFaulted)
                    {
                        result.SetException(t.Exception.InnerExceptions);
                    }
                    else if (t.IsCanceled)
                    {
                        result.SetCanceled();
                    }
                    else
                    {
                        result.SetResult(true);
                    }
                }, TaskScheduler.Default);
            });
            return result.Task;
        }

        // Waits until no work is queued or running, no async void operation is pending and no
        // timer callback is running, and that has held for about 100 ms. False on timeout.
        public static bool WaitIdle(TimeSpan timeout)
        {
            if (IsMainThread)
            {
                throw new InvalidOperationException("WaitIdle cannot be called on the main thread.");
            }

            var clock = Stopwatch.StartNew();
            TimeSpan? idleSince = null;
            while (true)
            {
                bool idle;
                lock (s_lock)
                {
                    idle = s_queue.Count == 0 && !s_executing && s_pendingOperations == 0 && s_runningTimers == 0;
                }

                var now = clock.Elapsed;
                if (!idle)
                {
                    idleSince = null;
                }
                else if (idleSince == null)
                {
                    idleSince = now;
                }
                else if (now - idleSince.Value >= s_idleSettleTime)
                {
                    return true;
                }

                if (now >= timeout)
                {
                    return false;
                }

                Thread.Sleep(10);
            }
        }

        // Touching the class starts the loop thread.
        internal static void EnsureStarted()
        {
        }

        internal static void Post(Action action)
        {
            lock (s_lock)
            {
                s_queue.Enqueue(action);
                Monitor.Pulse(s_lock);
            }
        }

        internal static void OperationStarted()
        {
            lock (s_lock)
            {
                s_pendingOperations++;
            }
        }

        internal static void OperationCompleted()
        {
            lock (s_lock)
            {
                s_pendingOperations--;
            }
        }

        // Runs the callback on the main loop every interval until it returns false.
        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval < TimeSpan.Zero)
            {
                interval = TimeSpan.Zero;
            }

            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (s_lock)
                {
                    s_runningTimers++;
                }

                Post(() =>
                {
                    var again = false;
                    try
                    {
                        again = callback();
                    }
                    catch (Exception ex)
                    {
                        // A throwing callback is printed rather than ending the app; because again
                        // stays false, its timer is then disposed and never fires again.
                        PrintUnhandled(ex);
                    }
                    finally
                    {
                        lock (s_lock)
                        {
                            if (again)
                            {
                                timer.Change(interval, Timeout.InfiniteTimeSpan);
                            }
                            else
                            {
                                s_timers.Remove(timer);
                                timer.Dispose();
                            }

                            s_runningTimers--;
                        }
                    }
                });
            }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

            lock (s_lock)
            {
                s_timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            while (true)
            {
                Action action;
                lock (s_lock)
                {
                    while (s_queue.Count == 0)
                    {
                        Monitor.Wait(s_lock);
                    }

                    action = s_queue.Dequeue();
                    s_executing = true;
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // Unlike Android, where an uncaught exception on the main thread ends the app,
                    // an exception from a posted action is only printed, and the loop goes on with
                    // the next action.
                    PrintUnhandled(ex);
                }
                finally
                {
                    if (SynchronizationContext.Current != s_context)
                    {
                        SynchronizationContext.SetSynchronizationContext(s_context);
                    }

                    lock (s_lock)
                    {
                        s_executing = false;
                    }
                }
            }
        }

        static void PrintUnhandled(Exception ex)
        {
            try
            {
                DeviceScreen.Print("[unhandled exception] " + ex.GetType().FullName + ": " + ex.Message);
            }
            catch
            {
                // A failing screen subscriber must not stop the loop.
            }
        }
    }
}
