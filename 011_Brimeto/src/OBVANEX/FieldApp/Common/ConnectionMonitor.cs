/*
 * Tracks whether the data exchange server can be reached and whether the app is authenticated to
 * it, using two background threads. The connection thread runs UpdateConnectionStatus and then
 * sleeps 5 s while the status is unsettled or 20 min otherwise. It wakes early on a Wi-Fi setting
 * change, Refresh, Resume, reaching ConnectedAuthorized, or a network type change. The network
 * thread polls NetworkReporter every 5 s and wakes the connection thread when the type changes.
 * Neither thread starts until Resume is first called. Suspend only skips the work, and Dispose
 * sets the exit flag and wakes both loops.
 */
using System;
using System.Threading;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.DataExchange;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class ConnectionMonitor : IDisposable
    {
        #region Fields

        /// <summary>
        /// Used by the connection thread while the status is unsettled, and always by the network
        /// thread.
        /// </summary>
        private const int HighMonitorRate = 5 * 1000; // ms
        /// <summary>
        /// 20 × 60 × 1000 = 1,200,000 ms between connection passes once the status has settled.
        /// </summary>
        private const int LowMonitorRate = 20 * 60 * 1000; // ms
        private const int RefreshTimeout = 60 * 1000; // ms

        private DataExchange.DataExchange _dataExchange;
        private INetworkReporter _networkReporter;
        private ConnectionStatus _connectionStatus;

        /// <summary>
        /// Auto-reset, so several Set calls made before the thread waits again collapse into one
        /// early pass.
        /// </summary>
        private AutoResetEvent _connectionWorkerThreadWakeEvent = new AutoResetEvent(false);
        private Thread _connectionWorkerThread;
        private bool _exiting;
        private bool _suspended;
        /// <summary>
        /// Manual-reset, so it stays signalled after a completed pass until Refresh resets it.
        /// </summary>
        private ManualResetEvent _updateCompleteWakeEvent = new ManualResetEvent(false);

        private bool _connectOnWifiOnly;

        private AutoResetEvent _networkWorkerThreadWakeEvent = new AutoResetEvent(false);
        private Thread _networkWorkerThread;
        /// <summary>
        /// Starts at None, so the first poll of a reporter giving any other type counts as a change
        /// and wakes the connection thread.
        /// </summary>
        private NetworkType _previousNetworkType = NetworkType.None;

        #region Connection error monitoring fields

        /// <summary>
        /// Counts server-problem checks since _serverErrorStartUTC; zero means no window is open.
        /// </summary>
        int _recentServerErrorCount; 
        DateTime _serverErrorStartUTC;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the exchange; no thread runs until Resume.
        /// </summary>
        public ConnectionMonitor(Brimeto.OBVANEX.DataExchange.DataExchange dataExchange)
        {
            _dataExchange = dataExchange;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Start the worker thread for monitoring connectivity status.
        /// </summary>
        private void StartWorkerThread()
        {
            _connectionWorkerThread = new Thread(ConnectionWorkerThreadStart);
            _connectionWorkerThread.Priority = ThreadPriority.BelowNormal;
            _connectionWorkerThread.Start();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Set before the wake events so each woken loop sees the flag and ends after its
            // current pass; the threads are not joined.
            _exiting = true;

            _connectionWorkerThreadWakeEvent.Set();
            _networkWorkerThreadWakeEvent.Set();
            
            ApplicationController.Instance.CheckEventHasNoSubscribers(ConnectionStatusChanged);
            ApplicationController.Instance.CheckEventHasNoSubscribers(LoggedInOrganizationChanged);
        }

        #endregion

        #region Events
        public delegate void StatusChange (ConnectionStatus from, ConnectionStatus to);
        public event StatusChange ConnectionStatusChanged;

        public event EventHandler LoggedInOrganizationChanged;
        #endregion

        #region Properties

        public ConnectionStatus ConnectionStatus
        {
            get { return _connectionStatus; }
        }

        public INetworkReporter NetworkReporter
        {
            get { return _networkReporter; }
            set { _networkReporter = value; }
        }

        public bool ConnectOnWifiOnly
        {
            get { return _connectOnWifiOnly; }
            set 
            { 
                _connectOnWifiOnly = value;

                // wake up the connection management thread
                _connectionWorkerThreadWakeEvent.Set();
            }
        }

        private string _loggedInOrganization;

        public string LoggedInOrganization
        {
            get { return _loggedInOrganization; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set the value of the ConnectionStatus property.
        /// This causes a ConnectionStatusChanged event to be sent, and awakens the monitoring thread
        /// when the new status is ConnectedAuthorized.
        /// </summary>
        internal void SetConnectionStatus(ConnectionStatus newStatus)
        {
            // An empty organization here means a previously logged-in organization is cleared and
            // LoggedInOrganizationChanged fires.
            SetConnectionStatus(newStatus, String.Empty);
        }

        internal void SetConnectionStatus(ConnectionStatus newStatus, string loggedInOrganization)
        {
            if (_connectionStatus != newStatus)
            {
                Log.Instance.Info("ConnectionStatus changed to: " + newStatus);
                ConnectionStatus oldStatus = _connectionStatus;
                _connectionStatus = newStatus;
                // Handlers run on the calling thread, which for status polling is the connection
                // worker.
                if (ConnectionStatusChanged != null)
                    ConnectionStatusChanged(oldStatus, newStatus);
                if (_connectionStatus == ConnectionStatus.ConnectedAuthorized)
                {
                    // When we get to Connected / Authorized, schedule an immediate update,
                    // in case there is work to do (like downloading licenses).
                    _connectionWorkerThreadWakeEvent.Set();
                }
            }

            // Don't check reference equality because the app could have become logged in as a different user after a period of
            // authorization failures.
            if (_loggedInOrganization != loggedInOrganization)
            {
                // Updated even when the status did not change, e.g. ConnectedAuthorized under a
                // different organization.
                _loggedInOrganization = loggedInOrganization;

                if (LoggedInOrganizationChanged != null)
                    LoggedInOrganizationChanged(this, EventArgs.Empty);
            }
        }

        public void Suspend()
        {
            _suspended = true;
        }

        public void Resume()
        {
            _suspended = false;

            if (_connectionWorkerThread == null)
                StartWorkerThread();

            if (_networkWorkerThread == null)
                StartNetworkWorkerThread();

            // Wake up the thread, in case we are running on Native Data Exchange, and need to establish pinging again.
            _connectionWorkerThreadWakeEvent.Set();
            _networkWorkerThreadWakeEvent.Set();
        }

        public void Refresh()
        {
            // Reset before waking so a signal left by an earlier pass cannot satisfy
            // RefreshAndWait; only a pass that completes after this reset sets it.
            _updateCompleteWakeEvent.Reset();
            _connectionWorkerThreadWakeEvent.Set();
        }

        public bool RefreshAndWait()
        {
            Refresh();
            // Waits at most RefreshTimeout (60 s): while suspended or after Dispose no pass
            // completes, and false tells so.
            return _updateCompleteWakeEvent.WaitOne(RefreshTimeout);
        }
        #endregion

        #region Worker Thread Methods

        private void ConnectionWorkerThreadStart()
        {
            while (!_exiting)
            {
                try
                {
                    // While suspended the loop keeps waiting on its interval but does no work and
                    // never signals completion.
                    if (!_suspended && !_exiting)
                    {
                        UpdateConnectionStatus();
                        _updateCompleteWakeEvent.Set();
                    }
                }
                catch (Exception ex)
                {
                    // The loop survives the exception, but completion is not signalled, so a
                    // waiting RefreshAndWait runs to its timeout.
                    Log.Instance.Error("Error on Connection Monitor thread", ex);
                }

                // Recomputed after each pass from the status that pass just set.
                int waitInterval = GetNextWaitInterval();
                // Returns early as soon as the wake event is set.
                _connectionWorkerThreadWakeEvent.WaitOne(waitInterval, false);
            }
        }

        private int GetNextWaitInterval()
        {
            // For example, ConnectedNotAuthorized gives 5000 ms, while NotConnected,
            // NotConnectedWifiOnly or ConnectedAuthorized give 1,200,000 ms.
            if (_connectionStatus == ConnectionStatus.Unknown
                || _connectionStatus == ConnectionStatus.ConnectedNotAuthorized
                || _connectionStatus == ConnectionStatus.ConnectedAuthorizationFailed)
            {
                return HighMonitorRate;
            }
            else
            {
                return LowMonitorRate;
            }
        }

        private void UpdateConnectionStatus()
        {
            string loggedInOrganization = string.Empty;

            // A missing reporter counts as None, which bypasses the Wi-Fi-only check and goes
            // straight to the server.
            NetworkType currentNetworkType = _networkReporter == null ? NetworkType.None : _networkReporter.Type;
            ConnectionStatus newStatus = _connectionStatus;

            // None, Wifi and Ethernet pass this check; any other type with ConnectOnWifiOnly set
            // yields NotConnectedWifiOnly without contacting the server.
            if (ConnectOnWifiOnly 
                && currentNetworkType != NetworkType.None 
                && currentNetworkType != NetworkType.Wifi
                && currentNetworkType != NetworkType.Ethernet)
            {
                Log.Instance.Info("Only connect on Wi-fi, and no Wi-fi network available. NetworkType = " + _networkReporter.Type);
                newStatus = ConnectionStatus.NotConnectedWifiOnly;
            }
            else if (_dataExchange.HaveAuthenticatedConnectivity(out loggedInOrganization))
            {
                // The organization comes only from this call's out parameter; in the Wi-Fi-only
                // branch it stays empty.
                newStatus = ConnectionStatus.ConnectedAuthorized;
            }
            else if (_dataExchange.HaveConnectivity())
            {
                // Once ConnectedAuthorizationFailed has been set, a reachable but unauthenticated
                // server keeps that status instead of downgrading it. That status still polls
                // every 5 s.
                if (_connectionStatus != ConnectionStatus.ConnectedAuthorizationFailed)
                    newStatus = ConnectionStatus.ConnectedNotAuthorized;
            }
            else
            {
                newStatus = ConnectionStatus.NotConnected;
            }

            // Going through SetConnectionStatus means events fire only on a real change of status
            // or organization.
            SetConnectionStatus(newStatus, loggedInOrganization);

            // Connection error monitoring
            ProcessConnectionErrors();
        }

        private void ProcessConnectionErrors()
        {
            // Errors not flagged as server problems leave both the count and the window untouched.
            if (_dataExchange.LastErrorIndicatesServerProblem)
            {
                // The first error of a window records the window start and logs that error in
                // full; later ones are only counted.
                if (_recentServerErrorCount == 0)
                {
                    _serverErrorStartUTC = DateTime.UtcNow;
                    Log.Instance.Info("The following data exchange error occurred during Connection Monitoring:",
                                      _dataExchange.LastError);
                }
                ++_recentServerErrorCount;

                DateTime nowUTC = DateTime.UtcNow;
                // For example, with a first error at minute 0 and more at minutes 5 and 16, the
                // check at minute 16 sees more than 15 minutes elapsed. It logs a count of 3 and
                // resets, so the next error opens a new window.
                if (nowUTC.Subtract(_serverErrorStartUTC) > TimeSpan.FromMinutes(15))
                {
                    Log.Instance.InfoFormat("{0} server-related WebExceptions have occurred in the last {1} minutes.",
                                            _recentServerErrorCount, (int)(DateTime.UtcNow.Subtract(_serverErrorStartUTC).TotalMinutes));
                    _recentServerErrorCount = 0;
                }
            }
        }

        #endregion

        #region Network Worker Thread

        private void StartNetworkWorkerThread()
        {
            _networkWorkerThread = new Thread(NetworkWorkerThreadStart);
            _networkWorkerThread.Priority = ThreadPriority.BelowNormal;
            _networkWorkerThread.Start();
        }

        private void NetworkWorkerThreadStart()
        {
            while(!_exiting)
            {
                try
                {
                    if (!_suspended && !_exiting)
                        CheckNetworkStatus();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error("Error on Network Monitor thread", ex);
                }

                // Fixed 5 s whatever the connection status; Resume and Dispose can cut the wait
                // short.
                _networkWorkerThreadWakeEvent.WaitOne(HighMonitorRate, false);
            }
        }

        private void CheckNetworkStatus()
        {
            if (_networkReporter != null)
            {
                NetworkType currentNetworkType = _networkReporter.Type;
                // Only a change of type wakes the connection thread, so a stable network adds no
                // extra passes.
                if (currentNetworkType != _previousNetworkType)
                {
                    Log.Instance.InfoFormat("Network type changed to {0} - waking connection worker thread", currentNetworkType.ToString());
                    _connectionWorkerThreadWakeEvent.Set();

                    _previousNetworkType = currentNetworkType;
                }
            }
        }
        #endregion
    }
}
