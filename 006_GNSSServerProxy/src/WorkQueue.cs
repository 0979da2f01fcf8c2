/*
 * Producers call Queue from any thread, and the worker thread created by Start waits on the
 * queue's monitor. The worker takes one item at a time and runs it outside the lock, so slow work
 * never holds up Queue or Stop. Every field is guarded by locking _work itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace GNSSServerProxy
{
    /// <summary>
    /// Runs queued work in order on one background thread. Stop drops the work still pending;
    /// work queued after Stop is dropped too.
    /// </summary>
    public class WorkQueue : IDisposable
    {
        private readonly Queue<Action<object>> _work = new Queue<Action<object>>();
        private Thread _thread;
        private bool _running;

        public void Start()
        {
            lock (_work)
            {
                // Start while already running returns at once, so a second call creates no second
                // thread.
                if (_running)
                    return;
                _running = true;
                _thread = new Thread(Run);
                _thread.IsBackground = true;
                _thread.Start();
            }
        }

        public void Stop()
        {
            lock (_work)
            {
                _running = false;
                _work.Clear();
                // PulseAll wakes the worker out of Wait so it sees _running false and returns.
                // Without it, the thread would wait on an empty queue.
                Monitor.PulseAll(_work);
            }
        }

        public void Queue(Action<object> work)
        {
            lock (_work)
            {
                // Work handed in before Start, as well as after Stop, is dropped without notice.
                if (!_running)
                    return;
                _work.Enqueue(work);
                Monitor.Pulse(_work);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            while (true)
            {
                Action<object> work;
                lock (_work)
                {
                    // The loop re-checks after each wake-up. A Pulse from Queue and the PulseAll
                    // from Stop both end the wait.
                    while (_running && _work.Count == 0)
                        Monitor.Wait(_work);
                    if (!_running)
                        return;
                    work = _work.Dequeue();
                }
                try
                {
                    // The queue passes itself as the argument, so a work item can queue follow-on
                    // work.
                    work(this);
                }
                catch (Exception ex)
                {
                    // A failing item is logged and the loop moves on to the next one. This relies
                    // on Logger.Instance having been set.
                    Logger.Instance.LogFatal(ex);
                }
            }
        }
    }
}
