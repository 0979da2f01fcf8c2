// Stand-in for the receiver SDK's core helpers (GalneNix CoralReef): protected events, logging, a one-thread work queue.
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using log4net.Core;

namespace Brimeto.BRANELOR.GalneNix.CoralReef
{
    public delegate void ProtectedEventHandler();

    public delegate void ProtectedEventHandler<in T>(T arg);

    public delegate void ProtectedEventHandler<in T1, in T2>(T1 arg1, T2 arg2);

    /// <summary>
    /// Raises an event on each subscriber in turn; a null event does nothing and a subscriber that
    /// throws is logged without stopping the others.
    /// </summary>
    public static class ProtectedEventHandlerExtensions
    {
        public static void Publish(this ProtectedEventHandler handler)
        {
            Each(handler, h => ((ProtectedEventHandler)h)());
        }

        public static void Publish<T>(this ProtectedEventHandler<T> handler, T arg)
        {
            Each(handler, h => ((ProtectedEventHandler<T>)h)(arg));
        }

        public static void Publish<T1, T2>(this ProtectedEventHandler<T1, T2> handler, T1 arg1, T2 arg2)
        {
            Each(handler, h => ((ProtectedEventHandler<T1, T2>)h)(arg1, arg2));
        }

        static void Each(Delegate handler, Action<Delegate> invoke)
        {
            if (handler == null)
            {
                return;
            }

            foreach (var subscriber in handler.GetInvocationList())
            {
                try
                {
                    invoke(subscriber);
                }
                catch (Exception e)
                {
                    LogManager.GetLogger(typeof(ProtectedEventHandlerExtensions)).Error("Event subscriber " + subscriber.Method + " threw", e);
                }
            }
        }
    }

    /// <summary>
    /// Runs queued actions one after another on its own thread; an action that throws is logged and
    /// the next one runs.
    /// </summary>
    public class WorkQueue : IDisposable
    {
        private readonly Queue<Action> _actions = new Queue<Action>();
        private Thread _thread;

        public void Start()
        {
            lock (_actions)
            {
                if (_thread != null)
                {
                    return;
                }

                _thread = new Thread(Run) { IsBackground = true, Name = "WorkQueue" };
                _thread.Start();
            }
        }

        public void Enqueue(Action action)
        {
            lock (_actions)
            {
                _actions.Enqueue(action);
                Monitor.Pulse(_actions);
            }
        }

        /// <summary>
        /// Asks the thread to end after the action it is running; actions still waiting are dropped.
        /// Does not wait, so it may be called from inside an action or under a lock an action needs.
        /// </summary>
        public void Stop()
        {
            lock (_actions)
            {
                _actions.Clear();
                _thread = null;
                Monitor.PulseAll(_actions);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        void Run()
        {
            while (true)
            {
                Action next;
                lock (_actions)
                {
                    while (_actions.Count == 0 && _thread == Thread.CurrentThread)
                    {
                        Monitor.Wait(_actions);
                    }

                    if (_thread != Thread.CurrentThread)
                    {
                        return;
                    }

                    next = _actions.Dequeue();
                }

                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Log.Instance(this).Error("Queued action threw", e);
                }
            }
        }
    }
}

// Log stands in the namespace its callers (Brimeto.BRANELOR.PuckApp.*) reach by nesting, so a
// file that imports CoralReef beside Brimeto.MGISSDK.Utilities (with its own Log) sees one Log.
namespace Brimeto.BRANELOR
{
    using log4net;
    using log4net.Core;

    /// <summary>
    /// Hands out log4net loggers named after the caller's type, with a Trace level on top.
    /// </summary>
    public static class Log
    {
        public static ILog Instance<T>(T owner)
        {
            return LogManager.GetLogger(typeof(T));
        }

        extension(ILog log)
        {
            public bool IsTraceEnabled => log.Logger.IsEnabledFor(Level.Trace);
        }

        public static void Trace(this ILog log, object message)
        {
            log.Logger.Log(typeof(Log), Level.Trace, message, null);
        }

        public static void TraceFormat(this ILog log, string format, params object[] args)
        {
            if (log.Logger.IsEnabledFor(Level.Trace))
            {
                log.Logger.Log(typeof(Log), Level.Trace, string.Format(format, args), null);
            }
        }
    }
}
