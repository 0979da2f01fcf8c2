/*
 * Runs the receiver connection workflow as a state machine. The context holds one instance per
 * state type and forwards control requests and GNSS engine events to whichever state is current.
 * States switch the current state with ChangeTo and defer slow work with RunLater. Control
 * requests try the state-execution lock without waiting and are dropped with a warning if it is
 * busy, while engine events wait for it. A second, narrower lock guards only the current-state
 * reference and the transition counter. Dispose releases the GNSS engine adapter, the work queue
 * and the current connection once.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using PuckApp.Core.Common.Connectivity.State;
    using PuckApp.Core.Common.Settings;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.Connections;
    using GalneNix.CoralReef.DeviceCatalog;
    using GalneNix.Oyster;
    using GalneNix.Oyster.GNSS;

    // implements the workflow manager state machine during normal operation
    // Uses the State pattern http://en.wikipedia.org/wiki/State_pattern
    internal class ReceiverWorkflowManagerContext : IReceiverWorkflowManagerContext, IDisposable
    {
        // keep a lookup of the states
        private readonly IDictionary<Type, ReceiverWorkflowManagerStateBase> _states;
        /// <summary>
        /// Set at the end of Dispose under the state-execution lock, so a second Dispose call
        /// returns at once.
        /// </summary>
        private bool _isDisposed;

        // keep a reference to the state we are currently using
        private ReceiverWorkflowManagerStateBase _currentState;

        // keep a queue of things to run outside of the state lock
        private readonly SupervisedWorkQueue _queue;

        // ensure only one state transition at a time
        private readonly object _stateExecutionLock = new object();
        /// <summary>
        /// Separate from the state-execution lock: it guards only the swap of _currentState and
        /// _transitionCount in ChangeTo and their read in LogDiagnostics, and is held just for
        /// those few lines.
        /// </summary>
        private readonly object _housekeepingLock = new object();

        // keep a count of the number of transitions
        private ulong _transitionCount;

        // keep a reference to the device we plan to target
        private volatile ISupportedDevice _selectedDevice;

        // ReSharper disable TooManyDependencies
        public ReceiverWorkflowManagerContext(ReceiverWorkflowManagerStateBase initial, params ReceiverWorkflowManagerStateBase[] states)
        // ReSharper restore TooManyDependencies
        {
            // The initial state becomes current without a call to Entered, so nothing it does on
            // entry runs here.
            _currentState = initial;

            // Each state is keyed by its concrete runtime type, which is what ChangeTo<TState>
            // looks up. Two states of the same type, or an initial state whose type is also in the
            // params list, make ToDictionary or Add throw ArgumentException.
            _states = new Dictionary<Type, ReceiverWorkflowManagerStateBase>(states.ToDictionary(state => state.GetType()));
            _states.Add(initial.GetType(), initial);

            initial.Context = this;
            // Every registered state gets this context, so its handlers can call back into
            // ChangeTo, RunLater and the shared properties.
            foreach (var state in _states.Values)
            {
                state.Context = this;
            }

            string name = Log.Instance<ReceiverWorkflowManagerContext>(this).Logger.Name + ".Queue";
            _queue = new SupervisedWorkQueue(Log.Instance(name));
            // Started here so that work queued through RunLater can run as soon as a state queues
            // it; Dispose stops it.
            _queue.Start();

            GnssEngine = new GNSSEngineAdapter();

            // Each engine callback is wired to a handler that waits for the state-execution lock
            // and forwards to the current state; Dispose unhooks the same three.
            GnssEngine.Connected += OnGNSSEngineConnected;
            GnssEngine.ConnectFailed += OnGNSSEngineConnectFailed;
            GnssEngine.Disconnected += OnGNSSEngineDisconnected;

            _transitionCount = 0;
        }

        /// <summary>
        /// Snapshots the state name and transition count under the housekeeping lock, then logs
        /// them outside it together with the queue's own status.
        /// </summary>
        public void LogDiagnostics()
        {
            ulong transitionCount;
            string currentStateName;
            lock (_housekeepingLock)
            {
                transitionCount = _transitionCount;
                currentStateName = _currentState.GetType().Name;
            }

            Log.Instance<ReceiverWorkflowManagerContext>(this).InfoFormat("Current state: {0}, current transition count: {1}", currentStateName, transitionCount);
            _queue.LogStatus();
        }

        public bool OnEstablishControl(ISupportedDevice device)
        {
            Log.Instance<ReceiverWorkflowManagerContext>(this).TraceFormat("OnEstablishControl called with: {0}", device);

            // Returns the current state's answer, or false without calling it when another thread
            // holds the state-execution lock. For example, the base state logs and returns false,
            // while DisconnectedManagerState stores the device and returns true.
            return RunOutsideChange(() => _currentState.OnEstablishControl(device), "Already changing state so ignoring establish control request for: {0}", device);
        }

        public void OnRelinquishControl()
        {
            Log.Instance<ReceiverWorkflowManagerContext>(this).Trace("OnRelinquishControl called");

            // The lambda returns true only to fit RunOutsideChange's Func<bool>; the caller is not
            // told whether the request was dropped.
            RunOutsideChange(() =>
                             {
                                 _currentState.OnRelinquishControl();
                                 return true;
                             }, "Already changing state so ignoring relinquish control request");
        }

        /// <summary>
        /// Backed by a volatile field, so reads from other threads see the latest value without
        /// taking a lock.
        /// </summary>
        public ISupportedDevice SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                Log.Instance<ReceiverWorkflowManagerContext>(this).DebugFormat("Changed selected device to: {0}", value);                
            }
        }

        /// <summary>
        /// Created in the constructor and set to null by Dispose.
        /// </summary>
        public IGNSSEngineAdapter GnssEngine { get; private set; }

        /// <summary>
        /// Set by ConnectingManagerState once a stream opens, and cleared by the closing states or
        /// by Dispose.
        /// </summary>
        public IConnection Connection { get; set; }

        /// <summary>
        /// Tags the work item with the current state type, the given name and the transition count,
        /// e.g. "ConnectingManagerState#OpenCommunicationChannel transition: 3". It then enqueues
        /// the item with the two time limits and the same lock object that guards engine events and
        /// control requests.
        /// </summary>
        public void RunLater(Action invoker, string name, TimeSpan executionTimeout, TimeSpan timeToLive)
        {
            Log.Instance<ReceiverWorkflowManagerContext>(this).DebugFormat("Queuing {0} for execution", name);
            string fullName = String.Format(
                CultureInfo.InvariantCulture, 
                "{0}#{1} transition: {2}",
                _currentState.GetType().Name,
                name,
                _transitionCount);

            _queue.Enqueue(_stateExecutionLock, invoker, fullName, executionTimeout, timeToLive);
        }

        /// <summary>
        /// Swaps the current state under the housekeeping lock and bumps the transition counter. It
        /// then calls Entered on the new state outside that lock, on the caller's thread. Entered
        /// may itself call ChangeTo, as FailedManagerState does, so one call can pass through
        /// several states.
        /// </summary>
        public void ChangeTo<TState>()
            where TState : ReceiverWorkflowManagerStateBase, IStateEnterable
        {
            ReceiverWorkflowManagerStateBase previous;
            lock (_housekeepingLock)
            {
                previous = _currentState;
                _currentState = _states[typeof(TState)]; // don't check whether this was null or not as it should never be, and ChangeTo is only used internally 

                // The modulo keeps the counter from overflowing. Below ulong.MaxValue it leaves
                // the value unchanged; at ulong.MaxValue it yields 0 and the increment makes it 1,
                // so the count wraps to 1 rather than 0.
                _transitionCount %= ulong.MaxValue;
                ++_transitionCount;
            }

            Log.Instance<ReceiverWorkflowManagerContext>(this).InfoFormat("Changing state from {0} to {1}, transitionCount: {2}", previous, _currentState, _transitionCount);
            var enteredState = (TState)_currentState;
            if(enteredState != null)
            {
                enteredState.Entered();
            }
        }

        /// <summary>
        /// Same as ChangeTo&lt;TState&gt;, but passes the parameter to Entered, e.g. a
        /// FailureReason for FailedManagerState or the target device for
        /// SwitchingDisconnectingState.
        /// </summary>
        public void ChangeTo<TState, TParam>(TParam parameter)
            where TState : ReceiverWorkflowManagerStateBase, IStateEnterable<TParam>
        {
            ReceiverWorkflowManagerStateBase previous;
            lock (_housekeepingLock)
            {
                previous = _currentState;
                _currentState = _states[typeof(TState)]; 

                _transitionCount %= ulong.MaxValue;
                ++_transitionCount;
            }

            Log.Instance<ReceiverWorkflowManagerContext>(this).InfoFormat("Changing state from {0} to {1} with parameter {2}, transitionCount: {3}", previous, _currentState, parameter, _transitionCount);
            var enteredState = (TState)_currentState;
            if(enteredState != null)
            {
                enteredState.Entered(parameter);
            }
        }

        /// <summary>
        /// Waits for the state-execution lock, then forwards to the current state. The null check
        /// covers a context already disposed, whose current state is null.
        /// </summary>
        void OnGNSSEngineTimeoutOccurred()
        {
            Log.Instance<ReceiverWorkflowManagerContext>(this).Trace("OnGNSSEngineTimeoutOccurred called"); 

            lock (_stateExecutionLock)
            {
                if (_currentState != null)
                {
                    _currentState.OnGNSSEngineTimeoutOccurred();
                }
            }            
        }

        /// <summary>
        /// The DisconnectedReason is not passed on; states choose their reaction from what they
        /// have recorded themselves, such as the reason InitializingManagerState stores.
        /// </summary>
        void OnGNSSEngineDisconnected(DisconnectedReason reason)
        {
            Log.Instance<ReceiverWorkflowManagerContext>(this).Trace("OnGNSSEngineDisconnected called");

            lock (_stateExecutionLock)
            {
                if (_currentState != null)
                {
                    _currentState.OnGNSSEngineDisconnected();
                }
            }    
        }

        /// <summary>
        /// The ConnectFailedReason is dropped; InitializingManagerState only records that the
        /// connect failed and waits for the disconnect event before leaving.
        /// </summary>
        void OnGNSSEngineConnectFailed(ConnectFailedReason reason)
        {
            Log.Instance<ReceiverWorkflowManagerContext>(this).Trace("OnGNSSEngineConnectFailed called");

            lock (_stateExecutionLock)
            {
                if (_currentState != null)
                {
                    _currentState.OnGNSSEngineConnectFailed();
                }
            }            
        }

        /// <summary>
        /// Unlike the failure callbacks, the receiver info and capabilities are forwarded, because
        /// InitializingManagerState reads the device ID from them.
        /// </summary>
        void OnGNSSEngineConnected(IReceiverInfo info, IReceiverCapabilities capabilities)
        {
            Log.Instance<ReceiverWorkflowManagerContext>(this).Trace("OnGNSSEngineConnected called");

            lock (_stateExecutionLock)
            {
                if (_currentState != null)
                {
                    _currentState.OnGNSSEngineConnected(info, capabilities);
                }
            }             
        }

        /// <summary>
        /// Tries the state-execution lock once without waiting. If an engine callback or another
        /// request holds it, the handler is skipped, the warning is logged and false is returned.
        /// The finally block releases the lock only if TryEnter took it, so an exception from the
        /// handler still frees it.
        /// </summary>
        bool RunOutsideChange(Func<bool> handler, string warningFormat, params object[] warningArgs)
        {
            var haveLock = false;
            try
            {
                haveLock = Monitor.TryEnter(_stateExecutionLock);
                if (haveLock)
                {
                    return handler();
                }

                Log.Instance<ReceiverWorkflowManagerContext>(this).WarnFormat(warningFormat, warningArgs);
                return false;
            }
            finally
            {
                if (haveLock)
                {
                    Monitor.Exit(_stateExecutionLock);
                }
            }
        }

        /// <summary>
        /// Runs under the state-execution lock, so it waits for any handler in progress. Events are
        /// unhooked first and the current state is cleared, so a callback already waiting on the
        /// lock finds null and does nothing. Only then are the queue stopped and the engine and
        /// connection disposed and cleared.
        /// </summary>
        public void Dispose()
        {
            lock (_stateExecutionLock)
            {
                if (_isDisposed)
                {
                    return;
                }

                if (GnssEngine != null)
                {
                    GnssEngine.Connected -= OnGNSSEngineConnected;
                    GnssEngine.ConnectFailed -= OnGNSSEngineConnectFailed;
                    GnssEngine.Disconnected -= OnGNSSEngineDisconnected;
                }

                _currentState = null;

                if (_queue != null)
                {
                    _queue.Stop();
                }

                if (GnssEngine != null)
                {
                    GnssEngine.Dispose();
                    GnssEngine = null;
                }

                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }

                _isDisposed = true;
            }
        }
    }
}
