/*
 * Wraps a GNSS server connection as a receiver object: each command or settings setter sends an
 * operation packet and blocks on its own manual-reset event until the receive path sets it.
 * Incoming bytes are rebuilt into packets by a PacketFrame and routed by packet ID. Command
 * replies and requested settings are handled at once, while status packets go through a WorkQueue
 * that caches the decoded object and raises the matching event. Idle and ping timers detect a
 * silent server. On a connection timeout or close, every command event is set so that no caller
 * stays blocked.
 */
using GNSSServerProxy.Operations;

namespace GNSSServerProxy.ActiveGNSS
{
  using System;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Threading;
  using GNSSServerProxy.Operations;

  #region GNSSReceiver

  /// <summary>
  /// GNSSReceiver is a wrapper for a Server connection used by the GNSSController to
  /// interact with the GNSSServer.
  /// </summary>
  public class GNSSReceiver : GNSSServerConnection, IGNSSServerEvents, IGNSSReceiverEvents
  {
    #region Definitions

    /// <summary>
    /// Delay after OnConnectionIdle before a ping is sent. It is passed to the Timer as the due
    /// time in milliseconds, so 10 * 1000 = 10000 ms.
    /// </summary>
    const long _idleTimerInterval = 10 * 1000; // 10 seconds
    /// <summary>
    /// Time allowed for a PingVersionResponse after a ping is sent. Other data arriving in the
    /// meantime does not stop this timer; only the ping response does. With both intervals, a
    /// connection that goes idle at t = 0 is pinged at about t = 10 s and dropped at about t = 20 s
    /// if no answer comes.
    /// </summary>
    const long _pingResponseTimerInterval = 10 * 1000; // 10 seconds
    /// <summary>
    /// Timeout.Infinite is -1. Used as a wait time it blocks until the event is set. Used as a
    /// timer period (for _pingResponseTimer in OnIdleTimerExpired and _idleTimer in
    /// OnConnectionIdle) it makes the timer fire only once.
    /// </summary>
    const int _maximumResponseInterval = Timeout.Infinite; // infinite, a fixed limit interferes with onboard changes if the receiver is busy

    #endregion

    #region Members

    /// <summary>
    /// Reference object used by the thread for periodically pinging the server for a response.
    /// </summary>
    object _pingResponseAccess = new object();

    /// <summary>
    /// Timer used to determine when to send a ping to the server.
    /// </summary>
    System.Threading.Timer _idleTimer;

    /// <summary>
    /// Timer used to determine if the server has forgotten about us.
    /// </summary>
    System.Threading.Timer _pingResponseTimer;

    /// <summary>
    /// Set by HandleDataObject(AuthorizationOperationResponse) and read by Authorize after its
    /// wait. ResetData leaves it untouched.
    /// </summary>
    AuthorizationOperationResponse _authorizationResponse = null;
    DeviceTime _deviceTime = null;
    PositionVelocity _position = null;
    Constellation _constellation = null;
    /// <summary>
    /// The cached enum states start at their idle or disconnected values. ResetData restores these
    /// same values before each Connect, and OnPingResponseExpired forces the connection and device
    /// values back to them.
    /// </summary>
    ConnectionStatus _connectionStatus = ConnectionStatus.ConnectionStatus_Idle;
    DeviceStatus _deviceStatus = DeviceStatus.DeviceStatus_Disconnected;
    AntennaStatus _antennaStatus = AntennaStatus.AntennaStatus_Disconnected;
    ErrorStatus _errorStatus = ErrorStatus.ErrorStatus_NoError;
    /// <summary>
    /// Most object caches are filled only by queued packet handlers and read through getters that
    /// create a default object while the cache is null. The receiver settings, realtime settings
    /// and frequency list are instead fetched from the server on first read.
    /// </summary>
    ReceiverStatus _receiverStatus = null;
    ReceiverCapabilities _receiverCapabilities = null;
    ReceiverSettings _receiverSettings = null;
    RealtimeSettings _realtimeSettings = null;
    RTCCapabilities _rtcCapabilities = null;
    RTCStatus _rtcStatus = null;
    RTCCorrectionCollection _rtcCorrectionDetails = null;
    RTCStatusOmniSTAR _rtcOmniSTARStatus = null;
    RTCStatusExternal _rtcExternalStatus = null;
    RTCStatusSBAS _sbasStatus = null;
    RTCStatusRTKRadio _rtkStatus = null;
    RTKRadioErrorInfo _rtkErrorInfo = null;
    RTKRadioFrequency _rtkRadioFrequency = null;
    /// <summary>
    /// Holds the Frequencies of the last RTKRadioFrequencyListWrapper. The getter requests it from
    /// the server while it is null.
    /// </summary>
    Array _rtkRadioFrequencyList = null;
    RTCStatusITRFEpoch _itrfEpochStatus = null;
    RTCStatusRTXSubscription _rtxSubscriptionStatus = null;
    LoggingStatusType _loggingStatus = LoggingStatusType.LoggingStatusType_Stopped;
    /// <summary>
    /// _replayFile and _debugFile are set locally by their setters before the server is asked;
    /// server replies never fill them.
    /// </summary>
    string _replayFile = null;
    TestModeDebugLevel _debugLevel = TestModeDebugLevel.TestModeDebugLevel_None;
    string _debugFile = null;

    /// <summary>
    /// One event per command type. The public member that owns an event resets it, sends its
    /// request and waits; the handler for that operation's reply sets it. ReleaseWaitingResponses
    /// sets them all so that any blocked caller is freed.
    /// </summary>
    EventWaitHandle _authorizeEvent = null;
    EventWaitHandle _connectEvent = null;
    EventWaitHandle _disconnectEvent = null;
    EventWaitHandle _resetEvent = null;
    EventWaitHandle _receiverSettingsEvent = null;
    EventWaitHandle _realtimeSettingsEvent = null;
    EventWaitHandle _rtkRadioFrequencyListEvent = null;
    EventWaitHandle _replayFileEvent = null;
    EventWaitHandle _debugLevelEvent = null;
    EventWaitHandle _debugFileEvent = null;
    EventWaitHandle _addRecogniserEvent = null; 
    EventWaitHandle _setDataCollectorInfoEvent = null;
    EventWaitHandle _setAntennaInfoEvent = null;
    EventWaitHandle _setPPAInfoEvent = null;
    EventWaitHandle _startLoggingEvent = null;
    EventWaitHandle _stopLoggingEvent = null;
    EventWaitHandle _installRTXSubscriptionEvent = null;
    /// <summary>
    /// Latched by OnConnectionTimeout and polled by CheckConnectionTimeOut. ReleaseWaitingResponses
    /// does not touch it and nothing in this class resets it, so once it is set every later check
    /// reports the timeout again.
    /// </summary>
    EventWaitHandle _connectionTimeoutEvent = null;

    /// <summary>
    /// Status packets are queued here instead of being handled in HandlePacketData. The queue is
    /// stopped on a connection timeout or close and disposed in Dispose.
    /// </summary>
    WorkQueue _dataObjectQueue = null;
    /// <summary>
    /// Receives the incoming bytes one at a time from OnConnectionData and hands back whole
    /// packets. Dispose sets it to null, after which incoming bytes are no longer read into
    /// packets.
    /// </summary>
    PacketFrame _packetFrame = null;

    /// <summary>
    /// Limits OnVersionInfo to one raise per server connection. It is set after the first good ping
    /// response and cleared by ConnectToServer.
    /// </summary>
    bool _havePublishedVersionInfo = false;

    #endregion

    #region Constructor

    /// <summary>
    /// Default constructor for the GNSSReceiver object used by the GNSSController
    /// to communication with the GNSS Server,
    /// </summary>
    public GNSSReceiver()
    {
      // Create our wait handles to implement command/response behavior.
      _authorizeEvent = new ManualResetEvent(false);
      _connectEvent = new ManualResetEvent(false);
      _disconnectEvent = new ManualResetEvent(false);
      _resetEvent = new ManualResetEvent(false);
      _receiverSettingsEvent = new ManualResetEvent(false);
      _realtimeSettingsEvent = new ManualResetEvent(false);
      _rtkRadioFrequencyListEvent = new ManualResetEvent(false);
      _replayFileEvent = new ManualResetEvent(false);
      _debugLevelEvent = new ManualResetEvent(false);
      _debugFileEvent = new ManualResetEvent(false);
      _addRecogniserEvent = new ManualResetEvent(false);
      _setDataCollectorInfoEvent = new ManualResetEvent(false);
      _setAntennaInfoEvent = new ManualResetEvent(false);
      _setPPAInfoEvent = new ManualResetEvent(false);
      _startLoggingEvent = new ManualResetEvent(false);
      _stopLoggingEvent = new ManualResetEvent(false);
      _installRTXSubscriptionEvent = new ManualResetEvent(false);
      // These manual-reset events stay set after a reply until the owning command calls Reset.
      // Each command does this right before sending, so an earlier Set cannot satisfy a new wait.
      _connectionTimeoutEvent = new ManualResetEvent(false);

      // Get our thread going, start with no data objects to process.
      _dataObjectQueue = new WorkQueue();
      // Started before ConnectToServer, so the queue is already running when the first status
      // packets are queued. The constructor then calls ConnectToServer, which can throw.
      _dataObjectQueue.Start();

      // Create our packet re-assembly object.
      _packetFrame = new PacketFrame();

      // Try to communicate with the server.
      ConnectToServer();
    }

    #endregion

    #region Private Interface

    /// <summary>
    /// Called from the constructor, so a missing or unresponsive server makes construction fail
    /// with an exception. Results other than the three handled ones fall through the switch with
    /// nothing logged or thrown.
    /// </summary>
    void ConnectToServer()
    {
      // Cleared before connecting so that the next good ping response publishes version info
      // again.
      _havePublishedVersionInfo = false;

      StartServerResult result = this.StartServerAndConnect();

      switch (result)
      {
        case StartServerResult.Success:
          Logger.Instance.LogDebug("GNSSServer: Server contacted successfully.");
          break;

        case StartServerResult.NotInstalled:
          throw new Exception("GNSSServer: Unable to start a server instance due to missing or incomplete installation.");

        case StartServerResult.NotListening:
          throw new Exception("GNSSServer: Instance is running but not responding, it may be in use.");
      }
    }
    #endregion

    #region Public Interface

    /// <summary>
    /// Authorize.
    /// </summary>
    /// <param name="authorizationData">A Base64 encoded string representing the authorization data
    /// that was provided by the client.</param>
    /// <param name="errorMessage">A <see cref="System.String">string</see> containing additional error
    /// information when this method returns false.  When true, this object references an empty string.</param>
    /// <remarks>
    /// This method uses thread synchronization to implement command/response.
    /// </remarks>
    public bool Authorize(
      string /*in*/      authorizationData,
      out string /*out*/ errorMessage)
    {
      // CheckConnection raises the timeout events when the timeout latch is set, and returns false
      // once Connection is null.
      if (!this.CheckConnection())
      {
        errorMessage = "Cannot contact server.";
        return false;
      }

      // Locking on the event serializes concurrent Authorize calls, so only one authorization
      // request is outstanding at a time. Other commands lock their own events and can run
      // alongside this one.
      lock (_authorizeEvent)
      {
        Logger.Instance.LogDebug("[OP] Authorize, waiting...");

        // The event is reset before Send, not after. A reply can arrive on the receive path before
        // WaitForResponse starts, and a reset done afterwards would erase that reply and block
        // forever.
        _authorizeEvent.Reset();
        this.Connection.Send(GNSSPacketConverter.ToPacket(new AuthorizationOperation(authorizationData)));
        // _maximumResponseInterval is infinite, so this returns only when a reply sets the event
        // or ReleaseWaitingResponses frees it after a timeout, a failed ping or a close.
        this.WaitForResponse(_authorizeEvent, _maximumResponseInterval);
      }

      // A null response here means the wait was released before any authorization reply had ever
      // been stored.
      if (_authorizationResponse == null)
      {
        errorMessage = "The connection to the server has timed out.";
        return false;
      }

      errorMessage = _authorizationResponse.ErrorMessage;
      return _authorizationResponse.Result;
    }

    /// <summary>
    /// Method AddRecogniser 
    /// </summary>
    /// <param name="protocol"></param>
    /// <remarks>	 	  
    /// This method uses thread synchronization to implement command/response.
    /// </remarks>
    public void AddRecogniser(
      DeviceProtocolType protocol)
    {
      // Without a connection this command, like the commands below it, returns silently and the
      // caller gets no error value.
      if (!this.CheckConnection())
        return;

      lock (_addRecogniserEvent)
      {
        Logger.Instance.LogDebug("[OP] AddRecogniser, waiting...");

        _addRecogniserEvent.Reset();
        this.Connection.Send(GNSSPacketConverter.ToPacket(new AddRecogniserOperation(protocol)));
        // Released by HandleDataObject(DebugOperationResponse) when the reply type is
        // AddRecogniser.
        this.WaitForResponse(_addRecogniserEvent, _maximumResponseInterval);
      }
    }

    public void Connect()
    {
      if (!this.CheckConnection())
      {
        // Without a connection, subscribers are still told that the device is idle and
        // disconnected, so a failed Connect appears as a status event rather than as a return
        // value.
        if (OnDeviceStatus != null)
        {
          this.OnDeviceStatus(ConnectionStatus.ConnectionStatus_Idle, DeviceStatus.DeviceStatus_Disconnected);
        }

        return;
      }

      lock (_connectEvent)
      {
        // Cached status objects are cleared before the connect request, so getters return fresh
        // defaults until new status packets arrive. Receiver and realtime settings, logging status
        // and the debug values are kept.
        this.ResetData();

        _connectEvent.Reset();
        Logger.Instance.LogDebug("[OP] Connection (Connect), waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new ReceiverOperation(ReceiverOperation.OperationType.Connect)));
        // Released by a ReceiverOperationResponse of type Connect. The connection and device
        // status fields change only when a DeviceStatus packet is processed, not because of this
        // reply.
        this.WaitForResponse(_connectEvent, _maximumResponseInterval);
      }
    }

    public void Disconnect()
    {
      if (!this.CheckConnection())
        return;

      lock (_disconnectEvent)
      {
        _disconnectEvent.Reset();
        Logger.Instance.LogDebug("[OP] Connection (Disconnect), waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new ReceiverOperation(ReceiverOperation.OperationType.Disconnect)));
        // Disconnect and Reset wait on their own events, which the Disconnect and Reset cases of
        // the ReceiverOperationResponse handler set.
        this.WaitForResponse(_disconnectEvent, _maximumResponseInterval);
      }
    }

    public void Reset()
    {
      if (!this.CheckConnection())
        return;

      lock (_resetEvent)
      {
        _resetEvent.Reset();
        Logger.Instance.LogDebug("[OP] Connection (Reset), waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new ReceiverOperation(ReceiverOperation.OperationType.Reset)));
        this.WaitForResponse(_resetEvent, _maximumResponseInterval);
      }
    }

    public void SetDataCollectorInfo(string id, string serialNumber)
    {
      if (!this.CheckConnection())
        return;

      lock (_setDataCollectorInfoEvent)
      {
        _setDataCollectorInfoEvent.Reset();
        Logger.Instance.LogDebug("[OP] SetDataCollectorInfo, waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new SetDataCollectorInfoOperation(id, serialNumber)));
        // SetDataCollectorInfo, SetAntennaInfo, SetPPAInfo and the two logging commands are all
        // released by HandleDataObject(LoggingOperationResponse), each by its own response type.
        this.WaitForResponse(_setDataCollectorInfoEvent, _maximumResponseInterval);
      }
    }

    public void SetAntennaInfo(string antennaCode, int antennaID, double height)
    {
      if (!this.CheckConnection())
        return;

      lock (_setAntennaInfoEvent)
      {
        _setAntennaInfoEvent.Reset();

        Logger.Instance.LogDebug("[OP] SetAntennaInfo, waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new SetAntennaInfoOperation(antennaCode, antennaID, height)));
        this.WaitForResponse(_setAntennaInfoEvent, _maximumResponseInterval);
      }
    }

    public void SetPPAInfo(double baselineLength, double elevationMask, bool useGLONASS)
    {
      if (!this.CheckConnection())
        return;

      lock (_setPPAInfoEvent)
      {
        _setPPAInfoEvent.Reset();

        Logger.Instance.LogDebug(string.Format("[OP] SetPPAInfo (Baseline Length: {0}), waiting...", baselineLength));
        this.Connection.Send(GNSSPacketConverter.ToPacket(new SetPPAInfoOperation(baselineLength, elevationMask, useGLONASS)));
        this.WaitForResponse(_setPPAInfoEvent, _maximumResponseInterval);
      }
    }

    public void StartLogging(string filename)
    {
      if (!this.CheckConnection())
        return;

      lock (_startLoggingEvent)
      {
        _startLoggingEvent.Reset();
        Logger.Instance.LogDebug("[OP] StartLogging, waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new LoggingOperation(LoggingOperation.OperationType.Start, filename)));
        // Only the reply is awaited here. _loggingStatus changes only when a LoggingStatus packet
        // is processed from the queue.
        this.WaitForResponse(_startLoggingEvent, _maximumResponseInterval);
      }
    }

    public void StopLogging()
    {
      if (!this.CheckConnection())
        return;

      lock (_stopLoggingEvent)
      {
        _stopLoggingEvent.Reset();
        Logger.Instance.LogDebug("[OP] StopLogging, waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new LoggingOperation(LoggingOperation.OperationType.Stop)));
        this.WaitForResponse(_stopLoggingEvent, _maximumResponseInterval);
      }
    }

    public void InstallRTXSubscription(string subscriptionKey)
    {
      if (!this.CheckConnection())
        return;

      lock (_installRTXSubscriptionEvent)
      {
        _installRTXSubscriptionEvent.Reset();
        Logger.Instance.LogDebug("[OP] InstallRTXSubscription, waiting...");
        this.Connection.Send(GNSSPacketConverter.ToPacket(new InstallRTXSubscriptionOperation(subscriptionKey)));
        // Released by the InstallRTXSubscriptionOperationResponse packet, which is handled by its
        // packet ID alone without decoding its contents.
        this.WaitForResponse(_installRTXSubscriptionEvent, _maximumResponseInterval);
      }
    }

    #endregion

    #region IActiveGNSS Properties

    /// <summary>
    /// Property ConnectionStatus
    /// </summary>
    public ConnectionStatus ConnectionStatus
    {
      get
      {
        return _connectionStatus;
      }
    }

    public DeviceStatus DeviceStatus
    {
      get
      {
        return _deviceStatus;
      }
    }

    public AntennaStatus AntennaStatus
    {
      get
      {
        return _antennaStatus;
      }
    }

    /// <summary>
    /// Property ErrorStatus
    /// </summary>
    public ErrorStatus ErrorStatus
    {
      get
      {
        return _errorStatus;
      }
    }

    /// <summary>
    /// Property ReceiverStatus
    /// </summary>
    public ReceiverStatus ReceiverStatus
    {
      get
      {
        // Returns a default object rather than null until a ReceiverStatus packet is processed.
        // After Connect calls ResetData, the next read creates a fresh default again.
        if (_receiverStatus == null)
          _receiverStatus = new ReceiverStatus();

        return _receiverStatus;
      }
    }

    /// <summary>
    /// Property ReceiverCapabilities
    /// </summary>
    public ReceiverCapabilities ReceiverCapabilities
    {
      get
      {
        if (_receiverCapabilities == null)
          _receiverCapabilities = new ReceiverCapabilities();

        return _receiverCapabilities;
      }
    }

    /// <summary>
    /// Property ReceiverSettings
    /// </summary>
    public ReceiverSettings ReceiverSettings
    {
      get
      {
        // Without a connection, a new default object is returned and the cache is left alone.
        if (!this.CheckConnection())
          return new ReceiverSettings();

        lock (_receiverSettingsEvent)
        {
          // Only the first read asks the server. Later reads return the cache, which settings
          // replies and SettingsChange packets keep up to date and which ResetData does not clear.
          if (_receiverSettings == null)
          {
            _receiverSettingsEvent.Reset();
            Logger.Instance.LogDebug("[GET] ReceiverSettings, waiting...");
            this.Connection.Send(GNSSPacketConverter.ToPacket(new RequestOperation(RequestOperation.RequestType.ReceiverSettings)));
            this.WaitForResponse(_receiverSettingsEvent, _maximumResponseInterval);
          }
        }

        // This can still be null if a timeout or close released the wait before any settings reply
        // arrived.
        return _receiverSettings;
      }
      set
      {
        if (!this.CheckConnection())
          return;

        lock (_receiverSettingsEvent)
        {
          // The setter waits on the same event as the getter. It is released when the server sends
          // back a ReceiverSettings packet, and that packet also replaces the cache.
          _receiverSettingsEvent.Reset();
          Logger.Instance.LogDebug("[SET] ReceiverSettings, waiting...");

          ReceiverSettings settings = value;

          // A null value is sent as a default-constructed settings object, never as null.
          if (settings == null)
            settings = new ReceiverSettings();

          this.Connection.Send(GNSSPacketConverter.ToPacket(settings));
          this.WaitForResponse(_receiverSettingsEvent, _maximumResponseInterval);
        }
      }
    }

    public DeviceTime DeviceTime
    {
      get
      {
        if (_deviceTime == null)
          _deviceTime = new DeviceTime();

        return _deviceTime;
      }
    }



    public PositionVelocity Position
    {
      get
      {
        if (_position == null)
          _position = new PositionVelocity();

        return _position;
      }
    }

    public Constellation Constellation
    {
      get
      {
        if (_constellation == null)
          _constellation = new Constellation();

        return _constellation;
      }
    }

    public RealtimeSettings RealtimeSettings
    {
      get
      {
        if (!this.CheckConnection())
          return new RealtimeSettings();

        lock (_realtimeSettingsEvent)
        {
          // Same fetch-once pattern as ReceiverSettings, with its own event and its own cache.
          if (_realtimeSettings == null)
          {
            _realtimeSettingsEvent.Reset();
            Logger.Instance.LogDebug("[GET] RealtimeSettings, waiting...");
            this.Connection.Send(GNSSPacketConverter.ToPacket(new RequestOperation(RequestOperation.RequestType.RealtimeSettings)));
            this.WaitForResponse(_realtimeSettingsEvent, _maximumResponseInterval);
          }
        }

        return _realtimeSettings;
      }
      set
      {
        if (!this.CheckConnection())
          return;

        lock (_realtimeSettingsEvent)
        {
          _realtimeSettingsEvent.Reset();
          Logger.Instance.LogDebug("[SET] RealtimeSettings, waiting...");

          RealtimeSettings settings = value;

          if (settings == null)
            settings = new RealtimeSettings();

          this.Connection.Send(GNSSPacketConverter.ToPacket(settings));
          this.WaitForResponse(_realtimeSettingsEvent, _maximumResponseInterval);
        }
      }
    }

    public RTCCapabilities RTCCapabilities
    {
      get
      {
        if (_rtcCapabilities == null)
          _rtcCapabilities = new RTCCapabilities();

        return _rtcCapabilities;
      }
    }

    public RTCStatus RTCStatus
    {
      get
      {
        if (_rtcStatus == null)
          _rtcStatus = new RTCStatus();

        return _rtcStatus;
      }
    }

    public RTCCorrectionCollection RTCCorrectionDetails
    {
      get
      {
        if (_rtcCorrectionDetails == null)
          _rtcCorrectionDetails = new RTCCorrectionCollection();

        return _rtcCorrectionDetails;
      }
    }

    public RTCStatusExternal ExternalStatus
    {
      get
      {
        if (_rtcExternalStatus == null)
          _rtcExternalStatus = new RTCStatusExternal();

        return _rtcExternalStatus;
      }
    }

    public RTCStatusOmniSTAR OmniSTARStatus
    {
      get
      {
        if (_rtcOmniSTARStatus == null)
          _rtcOmniSTARStatus = new RTCStatusOmniSTAR();

        return _rtcOmniSTARStatus;
      }
    }

    public RTCStatusSBAS SBASStatus
    {
      get
      {
        if (_sbasStatus == null)
          _sbasStatus = new RTCStatusSBAS();

        return _sbasStatus;
      }
    }

    public RTCStatusRTKRadio RTKRadioStatus
    {
      get
      {
        if (_rtkStatus == null)
          _rtkStatus = new RTCStatusRTKRadio();

        return _rtkStatus;
      }
    }

    public RTKRadioErrorInfo RTKRadioErrorInfo
    {
      get
      {
        if (_rtkErrorInfo == null)
          _rtkErrorInfo = new RTKRadioErrorInfo();

        return _rtkErrorInfo;
      }
    }

    public RTKRadioFrequency RTKRadioFrequency
    {
      get
      {
        if (_rtkRadioFrequency == null)
          _rtkRadioFrequency = new RTKRadioFrequency();

        return _rtkRadioFrequency;
      }
    }

    /// <summary>
    /// Stored only in this object; neither get nor set sends anything to the server.
    /// </summary>
    public int RTKRadioSelectedChannelID
    {
      get;
      set;
    }

    public Array RTKRadioFrequencyList
    {
      get
      {
        // Unlike the settings getters, this returns null rather than a default value when there is
        // no connection.
        if (!this.CheckConnection())
          return null;

        lock (_rtkRadioFrequencyListEvent)
        {
          // Fetched once and kept until ResetData clears it at the next Connect.
          if (_rtkRadioFrequencyList == null)
          {
            _rtkRadioFrequencyListEvent.Reset();
            Logger.Instance.LogDebug("[GET] IntegratedRTKRadioFrequencyList, waiting...");
            this.Connection.Send(GNSSPacketConverter.ToPacket(new RequestOperation(RequestOperation.RequestType.RTKRadioFrequencyList)));
            this.WaitForResponse(_rtkRadioFrequencyListEvent, _maximumResponseInterval);
          }
        }

        return _rtkRadioFrequencyList;
      }
    }

    public RTCStatusITRFEpoch ITRFEpochStatus
    {
      get
      {
        if (_itrfEpochStatus == null)
          _itrfEpochStatus = new RTCStatusITRFEpoch();

        return _itrfEpochStatus;
      }
    }

    public RTCStatusRTXSubscription RTXSubscriptionStatus
    {
      get
      {
        if (_rtxSubscriptionStatus == null)
          _rtxSubscriptionStatus = new RTCStatusRTXSubscription();

        return _rtxSubscriptionStatus;
      }
    }

    public LoggingStatusType LoggingStatus
    {
      get
      {
        return _loggingStatus;
      }
    }

    public string ReplayFile
    {
      get
      {
        return _replayFile;
      }

      set
      {
        if (!this.CheckConnection())
          return;

        lock (_replayFileEvent)
        {
          _replayFileEvent.Reset();
          // The value is stored before the server confirms it, so the getter reports it even if no
          // reply comes or the wait is released early.
          _replayFile = value;
          this.Connection.Send(GNSSPacketConverter.ToPacket(new ReplayFileOperation(value)));
          this.WaitForResponse(_replayFileEvent, _maximumResponseInterval);
        }
      }
    }

    public TestModeDebugLevel DebugLevel
    {
      get
      {
        return _debugLevel;
      }

      set
      {
        if (!this.CheckConnection())
          return;

        lock (_debugLevelEvent)
        {
          _debugLevelEvent.Reset();
          _debugLevel = value;

          // The local Logger follows the level before the server is told: None turns logging off
          // and any other level turns it on.
          if (value == TestModeDebugLevel.TestModeDebugLevel_None)
            Logger.Instance.EnableLogging = false;
          else
            Logger.Instance.EnableLogging = true;

          this.Connection.Send(GNSSPacketConverter.ToPacket(new DebugLevelOperation(value)));
          this.WaitForResponse(_debugLevelEvent, _maximumResponseInterval);
        }
      }
    }

    public string DebugFile
    {
      get
      {
        return _debugFile;
      }

      set
      {
        if (!this.CheckConnection())
          return;

        lock (_debugFileEvent)
        {
          _debugFileEvent.Reset();
          _debugFile = value;
          this.Connection.Send(GNSSPacketConverter.ToPacket(new DebugFileOperation(value)));
          this.WaitForResponse(_debugFileEvent, _maximumResponseInterval);
        }
      }
    }

    public bool ReduceLogging
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    #endregion

    #region Protected Interface

    protected override void Dispose(bool disposing)
    {
      // Everything below runs only for an explicit dispose while a connection is still present.
      if (!disposing)
        return;

      if (this.Connection == null)
        return;

      #region Close Connection
      // EndConnection is sent before ReleaseConnection so that the server is told the session is
      // ending while the connection is still in place.
      this.Connection.Send(GNSSPacketConverter.ToPacket(new RequestOperation(RequestOperation.RequestType.EndConnection)));
      this.ReleaseConnection();
      #endregion

      #region Close WaitHandles
      if (_authorizeEvent != null)
      {
        _authorizeEvent.Close();
        _authorizeEvent = null;
      }

      if (_connectEvent != null)
      {
        _connectEvent.Close();
        _connectEvent = null;
      }

      if (_disconnectEvent != null)
      {
        _disconnectEvent.Close();
        _disconnectEvent = null;
      }

      if (_resetEvent != null)
      {
        _resetEvent.Close();
        _resetEvent = null;
      }

      if (_receiverSettingsEvent != null)
      {
        _receiverSettingsEvent.Close();
        _receiverSettingsEvent = null;
      }

      if (_realtimeSettingsEvent != null)
      {
        _realtimeSettingsEvent.Close();
        _realtimeSettingsEvent = null;
      }

      if (_rtkRadioFrequencyListEvent != null)
      {
        _rtkRadioFrequencyListEvent.Close();
        _rtkRadioFrequencyListEvent = null;
      }

      if (_replayFileEvent != null)
      {
        _replayFileEvent.Close();
        _replayFileEvent = null;
      }

      if (_debugLevelEvent != null)
      {
        _debugLevelEvent.Close();
        _debugLevelEvent = null;
      }

      if (_debugFileEvent != null)
      {
        _debugFileEvent.Close();
        _debugFileEvent = null;
      }

      if (_addRecogniserEvent != null)
      {
        _addRecogniserEvent.Close();
        _addRecogniserEvent = null;
      }

      if (_setDataCollectorInfoEvent != null)
      {
        _setDataCollectorInfoEvent.Close();
        _setDataCollectorInfoEvent = null;
      }

      if (_setAntennaInfoEvent != null)
      {
        _setAntennaInfoEvent.Close();
        _setAntennaInfoEvent = null;
      }

      if (_setPPAInfoEvent != null)
      {
        _setPPAInfoEvent.Close();
        _setPPAInfoEvent = null;
      }

      if (_startLoggingEvent != null)
      {
        _startLoggingEvent.Close();
        _startLoggingEvent = null;
      }

      if (_stopLoggingEvent != null)
      {
        _stopLoggingEvent.Close();
        _stopLoggingEvent = null;
      }

      if (_installRTXSubscriptionEvent != null)
      {
        _installRTXSubscriptionEvent.Close();
        _installRTXSubscriptionEvent = null;
      }



      if (_connectionTimeoutEvent != null)
      {
        _connectionTimeoutEvent.Close();
        _connectionTimeoutEvent = null;
      }
      #endregion

      #region Close Timers
      // The idle timer is disposed outside the lock and the ping timer inside it. This matches how
      // OnIdleTimerExpired and OnPingResponseExpired inspect the ping timer under
      // _pingResponseAccess.
      if (_idleTimer != null)
      {
        _idleTimer.Dispose();
        _idleTimer = null;
      }

      lock (_pingResponseAccess)
      {
        if (_pingResponseTimer != null)
        {
          _pingResponseTimer.Dispose();
          _pingResponseTimer = null;
        }
      }
      #endregion

      #region Close Receive Data Queue
      if (_dataObjectQueue != null)
      {
        _dataObjectQueue.Dispose();
        _dataObjectQueue = null;
      }
      #endregion

      #region Close Receiver Data Streams
      // The field is cleared before the frame is disposed. OnConnectionData checks _packetFrame
      // for null, so it stops reading bytes into the frame.
      PacketFrame frame = _packetFrame;
      _packetFrame = null;

      if (frame != null)
        frame.Dispose();
      #endregion
    }

    #endregion

    #region Events

    /// <summary>
    /// Subscribers can be called from several places: queued status handlers, the receive path
    /// (OnVersionInfo), timer callbacks (OnErrorStatus, OnDeviceStatus, OnLoggingStatus), and
    /// calling threads through Connect or CheckConnectionTimeOut.
    /// </summary>
    public event IGNSSServerEvents_OnVersionInfoEventHandler OnVersionInfo;
    public event IGNSSReceiverEvents_OnDeviceStatusEventHandler OnDeviceStatus;
    public event IGNSSReceiverEvents_OnAntennaStatusEventHandler OnAntennaStatus;
    public event IGNSSReceiverEvents_OnErrorStatusEventHandler OnErrorStatus;
    public event IGNSSReceiverEvents_OnDeviceTimeEventHandler OnDeviceTime;
    public event IGNSSReceiverEvents_OnPositionEventHandler OnPosition;
    public event IGNSSReceiverEvents_OnConstellationEventHandler OnConstellation;
    public event IGNSSReceiverEvents_OnReceiverStatusEventHandler OnReceiverStatus;
    public event IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler OnReceiverCapabilities;
    public event IGNSSReceiverEvents_OnReceiverSettingsEventHandler OnReceiverSettings;
    public event IGNSSReceiverEvents_OnRealtimeSettingsEventHandler OnRealtimeSettings;
    public event IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler OnRTCCapabilities;
    public event IGNSSReceiverEvents_OnRTCStatusEventHandler OnRTCStatus;
    public event IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler OnRTCCorrectionDetails;
    public event IGNSSReceiverEvents_OnOmniSTARStatusEventHandler OnOmniSTARStatus;
    public event IGNSSReceiverEvents_OnExternalStatusEventHandler OnExternalStatus;
    public event IGNSSReceiverEvents_OnSBASStatusEventHandler OnSBASStatus;
    public event IGNSSReceiverEvents_OnRTKRadioStatusEventHandler OnRTKRadioStatus;
    public event IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler OnRTKRadioErrorInfo;
    public event IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler OnRTKRadioFrequency;
    public event IGNSSReceiverEvents_OnITRFEpochStatusEventHandler OnITRFEpochStatus;
    public event IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler OnRTXSubscriptionStatus;
    public event IGNSSReceiverEvents_OnLoggingStatusEventHandler OnLoggingStatus;

    #endregion

    #region GNSSServerConnection Overrides

    /// <summary>
    /// Returns cached status to its starting state. Getters recreate the nulled objects as
    /// defaults, and the frequency list is requested again on its next read. It is called only from
    /// Connect, under the _connectEvent lock.
    /// </summary>
    void ResetData()
    {
      _deviceTime = null;
      _position = null;
      _constellation = null;
      _connectionStatus = ConnectionStatus.ConnectionStatus_Idle;
      _deviceStatus = DeviceStatus.DeviceStatus_Disconnected;
      _antennaStatus = AntennaStatus.AntennaStatus_Disconnected;
      _errorStatus = ErrorStatus.ErrorStatus_NoError;
      _receiverStatus = null;
      _receiverCapabilities = null;
      _rtcCapabilities = null;
      _rtcStatus = null;
      _rtcCorrectionDetails = null;
      _rtcOmniSTARStatus = null;
      _rtcExternalStatus = null;
      _sbasStatus = null;
      _rtkStatus = null;
      _rtkErrorInfo = null;
      _rtkRadioFrequency = null;
      _rtkRadioFrequencyList = null;
      _itrfEpochStatus = null;
      _rtxSubscriptionStatus = null;
    }

    /// <summary>
    /// Event OnConnectionData
    /// </summary>
    protected override void OnConnectionData(
      /*in*/ byte[] /*by_ref*/  streamData)
    {
      // data arrived, the connection is no longer idle
      if (_idleTimer != null)
      {
        // Any incoming data counts as activity, so a pending idle ping is cancelled. The ping
        // response timer keeps running, so an outstanding ping still needs its own reply.
        _idleTimer.Dispose();
        _idleTimer = null;
      }

      // Break down read bytes and form packets for inspection.  Packets needs to be
      // completely freed from streamData since it may be used for subsequent reads.
      byte[] packetData = null;

      // Bytes are read into the frame one at a time, and each non-null result from ReadPacket is
      // handled as one packet. Several packets in one read are therefore each handled in turn.
      foreach (byte data in streamData)
      {
        if (_packetFrame != null)
          packetData = _packetFrame.ReadPacket(data);

        if (packetData != null)
          this.HandlePacketData(packetData);
      }
    }

    /// <summary>
    /// Routes a whole packet by its ID. Command replies, ping traffic and the two requested
    /// settings types are handled immediately because callers may be blocked on them. Status
    /// packets and settings-change notices are decoded later on the queue, so their events arrive
    /// in queue order. None, Terminate and unlisted IDs are ignored.
    /// </summary>
    void HandlePacketData(
      byte[] packetData)
    {
      if (packetData == null || packetData.Length == 0)
        return;

      // FromPacketID reads only the ID. The same raw bytes are then passed whole to the matching
      // converter.
      switch (PacketFrame.FromPacketID(packetData))
      {
        case PacketID.None:
        case PacketID.Terminate:
          break;

        case PacketID.PingVersion:
          this.HandlePingVersionData(PacketFrame.FromPingVersionPacket(packetData));
          break;

        case PacketID.PingVersionResponse:
          this.HandlePingVersionResponseData(PacketFrame.FromPingVersionResponsePacket(packetData));
          break;

        // Handled inline so that a blocked Authorize caller is released without waiting behind
        // queued status work.
        case PacketID.AuthorizationOperationResponse:
          this.HandleDataObject(GNSSPacketConverter.ToAuthorizationOperationResponse(packetData));
          break;

        case PacketID.ReceiverOperationResponse:
          this.HandleDataObject(GNSSPacketConverter.ToReceiverOperationResponse(packetData));
          break;

        case PacketID.DebugOperationResponse:
          this.HandleDataObject(GNSSPacketConverter.ToDebugOperationResponse(packetData));
          break;

        case PacketID.LoggingOperationResponse:
          this.HandleDataObject(GNSSPacketConverter.ToLoggingOperationResponse(packetData));
          break;

        case PacketID.InstallRTXSubscriptionOperationResponse:
          HandleInstallSubscriptionOperationResponse();
          break;

        case PacketID.ReceiverCapabilities:
          // The lambda captures packetData, so decoding happens when the queue runs it. Which
          // HandleDataObject overload runs is fixed at compile time by the converter's return
          // type.
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToReceiverCapabilities(packetData));
          });
          break;

        case PacketID.AntennaStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeAntennaStatus(packetData));
          });
          break;

        case PacketID.DeviceStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeDeviceStatus(packetData));
          });
          break;

        case PacketID.ErrorStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeErrorStatus(packetData));
          });
          break;

        case PacketID.ReceiverStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeReceiverStatus(packetData));
          });
          break;

        case PacketID.DeviceTime:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeDeviceTime(packetData));
          });
          break;

        case PacketID.Constellation:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeConstellation(packetData));
          });
          break;

        case PacketID.Position:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakePosition(packetData));
          });
          break;

        case PacketID.RTCCapabilities:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCCapabilites(packetData));
          });
          break;

        case PacketID.RTCCorrectionCollection:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCCorrectionCollection(packetData));
          });
          break;

        case PacketID.RTCStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCStatus(packetData));
          });
          break;

        case PacketID.RTCExternalStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCExternalStatus(packetData));
          });
          break;


        case PacketID.RTCSBASStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCSBASStatus(packetData));
          });
          break;

        case PacketID.RTCSatelliteStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCSatelliteStatus(packetData));
          });
          break;

        case PacketID.RTCRTKStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCRTKStatus(packetData));
          });
          break;

        case PacketID.RTCRTKErrorInfo:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCRTKErrorInfo(packetData));
          });
          break;

        case PacketID.RTCRTKRadioFrequency:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCRTKRadioFrequency(packetData));
          });
          break;

        case PacketID.RTCRTKRadioFrequencyList:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCRTKRadioFrequencyList(packetData));
          });
          break;

        case PacketID.RTCITRFEpochStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCStatusITRFEpoch(packetData));
          });
          break;

        case PacketID.RTCStatusRTXSubscription:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToFakeRTCStatusRTXSubscription(packetData));
          });
          break;

        case PacketID.LoggingStatus:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleDataObject(GNSSPacketConverter.ToLoggingStatus(packetData));
          });
          break;

        // Decoded here rather than queued, because the ReceiverSettings and RealtimeSettings
        // getters and setters wait on these replies.
        case PacketID.ReceiverSettings:
          this.HandleDataObject(GNSSPacketConverter.ToReceiverSettings(packetData));
          break;

        case PacketID.RealtimeSettings:
          this.HandleDataObject(GNSSPacketConverter.ToRealtimeSettings(packetData));
          break;

        // A SettingsChange is an update pushed by the server rather than a reply, so it goes
        // through the queue like other status data.
        case PacketID.SettingsChange:
          _dataObjectQueue.Queue((e) =>
          {
            this.HandleSettingsChange(GNSSPacketConverter.ToSettingsChange(packetData));
          });
          break;
      }
    }

    void HandlePingVersionData(
      Version serverVersion)
    {
      if (null == serverVersion)
        return;

      Version clientVersion = Assembly.GetExecutingAssembly().GetName().Version;

      string serverVersionText = serverVersion.ToString();
      string clientVersionText = clientVersion.ToString();
      int index = serverVersionText.IndexOf('.');
      int serverMajorVersion = int.Parse(serverVersionText.Substring(0, index)); ;
      index = clientVersionText.IndexOf('.');
      int clientMajorVersion = int.Parse(clientVersionText.Substring(0, index)); ;

      if (clientMajorVersion == serverMajorVersion)
      {
        Logger.Instance.LogDebug("Received valid ping from server, sending ping response...");
        this.Connection.Send(PacketFrame.ToPingVersionResponsePacket(serverVersion));
      }
      else
      {
        Logger.Instance.LogDebug("Received invalid ping from server.");
        Logger.Instance.LogDebug("Version mismatch between client and server detected, disconnecting client...");

        if (this.Connection != null)
          this.Connection.Disconnect();
      }
    }

    /// <summary>
    /// Handles the reply to a ping sent by OnIdleTimerExpired. Disposing the ping timer under
    /// _pingResponseAccess tells OnPingResponseExpired, if it is already waiting for the lock, that
    /// the reply arrived first.
    /// </summary>
    void HandlePingVersionResponseData(
      Version serverVersion)
    {
      if (null == serverVersion)
        return;

      lock (_pingResponseAccess)
      {
        if (_pingResponseTimer != null)
        {
          _pingResponseTimer.Dispose();
          _pingResponseTimer = null;
        }

        Version clientVersion = Assembly.GetExecutingAssembly().GetName().Version;

        string serverVersionText = serverVersion.ToString();
        string clientVersionText = clientVersion.ToString();
        int index = serverVersionText.IndexOf('.');
        int serverMajorVersion = int.Parse(serverVersionText.Substring(0, index)); ;
        index = clientVersionText.IndexOf('.');
        int clientMajorVersion = int.Parse(clientVersionText.Substring(0, index)); ;

        if (clientMajorVersion == serverMajorVersion)
        {
          Logger.Instance.LogDebug("Received valid ping response from server.");

          // Published once per server connection. A later reply with matching versions only stops
          // the ping timer.
          if (OnVersionInfo != null && !_havePublishedVersionInfo)
          {
            // Two entries, server first and proxy second, each prefixed with its role and followed
            // by its full version text.
            List<string> versions = new List<string>(2);
            versions.Add("GNSSServer: " + serverVersionText);
            versions.Add("GNSSServerProxy: " + clientVersionText);
            this.OnVersionInfo(versions);

            _havePublishedVersionInfo = true;
          }
        }
        else
        {
          Logger.Instance.LogDebug("Received invalid ping response from server.");
          Logger.Instance.LogDebug("Version mismatch between client and server detected, disconnecting client...");

          if (this.Connection != null)
            this.Connection.Disconnect();
        }
      }
    }

    void HandleDataObject(
      AuthorizationOperationResponse response)
    {
      if (response == null)
        return;

      Logger.Instance.LogDebug("[OP] Authorize received.");
      // The reply is stored before the event is set, so Authorize reads it after waking.
      _authorizationResponse = response;
      _authorizeEvent.Set();
    }

    void HandleDataObject(
      ReceiverOperationResponse response)
    {
      if (response == null)
        return;

      switch (response.OperationType)
      {
        // No command waits on None, so it is only logged.
        case ReceiverOperation.OperationType.None:
          Logger.Instance.LogDebug("[OP] Connection (None) received.");
          break;

        case ReceiverOperation.OperationType.Connect:
          Logger.Instance.LogDebug("[OP] Connection (Connect) received.");
          _connectEvent.Set();
          break;

        case ReceiverOperation.OperationType.Disconnect:
          Logger.Instance.LogDebug("[OP] Connection (Disconnect) received.");
          _disconnectEvent.Set();
          break;

        case ReceiverOperation.OperationType.Reset:
          Logger.Instance.LogDebug("[OP] Connection (Reset) received.");
          _resetEvent.Set();
          break;
      }
    }

    void HandleDataObject(
      LoggingOperationResponse response)
    {
      if (response == null)
        return;

      switch (response.Type)
      {
        case LoggingOperationResponse.OperationType.SetDataCollectorInfo:
          _setDataCollectorInfoEvent.Set();
          break;

        case LoggingOperationResponse.OperationType.SetAntennaInfo:
          _setAntennaInfoEvent.Set();
          break;

        case LoggingOperationResponse.OperationType.SetPPAInfo:
          _setPPAInfoEvent.Set();
          break;

        case LoggingOperationResponse.OperationType.StartLogging:
          _startLoggingEvent.Set();
          break;

        case LoggingOperationResponse.OperationType.StopLogging:
          _stopLoggingEvent.Set();
          break;
      }
    }

    void HandleDataObject(
      DebugOperationResponse response)
    {
      if (response == null)
        return;

      switch (response.Type)
      {
        case DebugOperationResponse.OperationType.DebugLevel:
          _debugLevelEvent.Set();
          break;

        case DebugOperationResponse.OperationType.DebugFile:
          _debugFileEvent.Set();
          break;

        case DebugOperationResponse.OperationType.ReplayFile:
          _replayFileEvent.Set();
          break;

        case DebugOperationResponse.OperationType.AddRecogniser:
          _addRecogniserEvent.Set();
          break;
      }
    }

    /// <summary>
    /// Reads no packet contents; the arrival of the reply alone completes InstallRTXSubscription.
    /// </summary>
    void HandleInstallSubscriptionOperationResponse()
    {
      _installRTXSubscriptionEvent.Set();
    }

    void HandleDataObject(
      AntennaStatus status)
    {
      // Taken by value with no null check. The field is updated before subscribers run, so a
      // subscriber that reads the property sees the new value.
      _antennaStatus = status;

      if (OnAntennaStatus != null)
      {
        this.OnAntennaStatus(_antennaStatus);
      }
    }

    void HandleDataObject(
      DeviceStatusWrapper wrapper)
    {
      if (wrapper == null)
        return;

      // Connection and device status arrive together in one wrapper and are raised as one event.
      _connectionStatus = wrapper.ConnectionStatus;
      _deviceStatus = wrapper.DeviceStatus;

      if (OnDeviceStatus != null)
      {
        this.OnDeviceStatus(_connectionStatus, _deviceStatus);
      }
    }

    void HandleDataObject(
      ErrorStatusWrapper wrapper)
    {
      if (wrapper == null)
        return;

      _errorStatus = wrapper.ErrorStatus;

      if (OnErrorStatus != null)
      {
        // The error text goes to subscribers but is not cached; only the ErrorStatus value is
        // kept.
        this.OnErrorStatus(_errorStatus, wrapper.ErrorString);
      }
    }

    void HandleDataObject(
      ReceiverStatus status)
    {
      if (status == null)
        return;

      // The status handlers below all follow the same pattern: ignore null, replace the cache,
      // then raise the event with the cached object.
      _receiverStatus = status;

      if (OnReceiverStatus != null)
      {
        this.OnReceiverStatus(_receiverStatus);
      }
    }

    void HandleDataObject(
      DeviceTime deviceTime)
    {
      if (deviceTime == null)
        return;

      _deviceTime = deviceTime;

      if (OnDeviceTime != null)
      {
        this.OnDeviceTime(_deviceTime);
      }
    }

    void HandleDataObject(
      Constellation constellation)
    {
      if (constellation == null)
        return;

      _constellation = constellation;

      if (OnConstellation != null)
      {
        this.OnConstellation(_constellation);
      }
    }

    void HandleDataObject(
      PositionVelocity position)
    {
      if (position == null)
        return;

      _position = position;

      if (OnPosition != null)
      {
        this.OnPosition(_position);
      }
    }

    void HandleDataObject(
      RTCCapabilities capabilities)
    {
      if (capabilities == null)
        return;

      _rtcCapabilities = capabilities;

      if (OnRTCCapabilities != null)
      {
        this.OnRTCCapabilities(_rtcCapabilities);
      }
    }

    void HandleDataObject(
      RTCStatus status)
    {
      if (status == null)
        return;

      _rtcStatus = status;

      if (OnRTCStatus != null)
      {
        this.OnRTCStatus(_rtcStatus);
      }
    }

    void HandleDataObject(
      RTCStatusSBAS status)
    {
      if (status == null)
        return;

      _sbasStatus = status;

      if (OnSBASStatus != null)
      {
        this.OnSBASStatus(_sbasStatus);
      }
    }

    void HandleDataObject(
      ReceiverSettings settings)
    {
      if (settings == null)
        return;

      // WaitOne(0) only polls, logging the reply when the event is not yet set. The cache is
      // written before Set, so a waiting getter or setter reads the new settings.
      if (!_receiverSettingsEvent.WaitOne(0, false))
        Logger.Instance.LogDebug("[RSP] ReceiverSettings received.");

      _receiverSettings = settings;
      _receiverSettingsEvent.Set();
    }

    void HandleDataObject(
      ReceiverCapabilities capabilities)
    {
      if (capabilities == null)
        return;

      _receiverCapabilities = capabilities;

      if (OnReceiverCapabilities != null)
      {
        this.OnReceiverCapabilities(_receiverCapabilities);
      }
    }

    void HandleDataObject(
      RealtimeSettings settings)
    {
      if (settings == null)
        return;

      // Same order as the receiver settings handler: the cache is written first, then the event is
      // set.
      if (!_realtimeSettingsEvent.WaitOne(0, false))
        Logger.Instance.LogDebug("[RSP] RealtimeSettings received.");

      _realtimeSettings = settings;
      _realtimeSettingsEvent.Set();
    }

    void HandleDataObject(
      RTCCorrectionCollection corrections)
    {
      if (corrections == null)
        return;

      _rtcCorrectionDetails = corrections;

      if (OnRTCCorrectionDetails != null)
      {
        this.OnRTCCorrectionDetails(_rtcCorrectionDetails);
      }
    }

    void HandleDataObject(
      RTCStatusOmniSTAR status)
    {
      if (status == null)
        return;

      _rtcOmniSTARStatus = status;

      if (OnOmniSTARStatus != null)
      {
        this.OnOmniSTARStatus(_rtcOmniSTARStatus);
      }
    }

    void HandleDataObject(
      RTCStatusExternal status)
    {
      if (status == null)
        return;

      _rtcExternalStatus = status;

      if (OnExternalStatus != null)
      {
        this.OnExternalStatus(_rtcExternalStatus);
      }
    }

    void HandleDataObject(
      RTCStatusRTKRadio status)
    {
      if (status == null)
        return;

      _rtkStatus = status;

      if (OnRTKRadioStatus != null)
      {
        this.OnRTKRadioStatus(_rtkStatus);
      }
    }

    void HandleDataObject(
      RTKRadioErrorInfo errorInfo)
    {
      if (errorInfo == null)
        return;

      _rtkErrorInfo = errorInfo;

      if (OnRTKRadioErrorInfo != null)
      {
        this.OnRTKRadioErrorInfo(_rtkErrorInfo);
      }
    }

    void HandleDataObject(
      RTKRadioFrequency frequency)
    {
      if (frequency == null)
        return;

      _rtkRadioFrequency = frequency;

      if (OnRTKRadioFrequency != null)
      {
        this.OnRTKRadioFrequency(_rtkRadioFrequency);
      }
    }

    void HandleDataObject(
      RTKRadioFrequencyListWrapper wrapper)
    {
      if (wrapper == null)
        return;

      if (!_rtkRadioFrequencyListEvent.WaitOne(0, false))
        Logger.Instance.LogDebug("[RSP] IntegratedRTKRadioFrequencyListreceived.");

      // Only the Frequencies array is kept, and it replaces the list that the
      // RTKRadioFrequencyList getter returns.
      _rtkRadioFrequencyList = wrapper.Frequencies;
      _rtkRadioFrequencyListEvent.Set();
    }

    void HandleDataObject(
      RTCStatusITRFEpoch status)
    {
      if (status == null)
        return;

      _itrfEpochStatus = status;

      if (OnITRFEpochStatus != null)
      {
        this.OnITRFEpochStatus(_itrfEpochStatus);
      }
    }

    void HandleDataObject(
      RTCStatusRTXSubscription status)
    {
      if (status == null)
        return;

      _rtxSubscriptionStatus = status;

      if (OnRTXSubscriptionStatus != null)
      {
        this.OnRTXSubscriptionStatus(_rtxSubscriptionStatus);
      }
    }

    void HandleDataObject(
      LoggingStatusType status)
    {
      // Taken by value, so there is no null check. OnPingResponseExpired can also set this field
      // to Stopped.
      _loggingStatus = status;

      if (this.OnLoggingStatus != null)
      {
        this.OnLoggingStatus(status);
      }
    }

    void HandleSettingsChange(
      ISettingsChange settingsChange)
    {
      if (settingsChange == null)
        return;

      // Dispatch uses the runtime class name, so only those two exact names are handled. Any other
      // type, including a subclass with a different name, is ignored.
      switch (settingsChange.GetType().Name)
      {
        case "ReceiverSettingsChange":
          this.HandleDataObject(settingsChange as ReceiverSettingsChange);
          break;

        case "RealtimeSettingsChange":
          this.HandleDataObject(settingsChange as RealtimeSettingsChange);
          break;
      }
    }

    void HandleDataObject(
      ReceiverSettingsChange settingsChange)
    {
      if (settingsChange == null)
        return;

      // Replacing the cache means the ReceiverSettings getter returns these settings without
      // asking the server. The change reason flags and error text go only to subscribers.
      _receiverSettings = settingsChange.Settings;

      if (OnReceiverSettings != null)
      {
        this.OnReceiverSettings(settingsChange.Settings, settingsChange.ChangeReasonFlags, settingsChange.ErrorString);
      }
    }

    void HandleDataObject(
      RealtimeSettingsChange settingsChange)
    {
      if (settingsChange == null)
        return;

      // Same as the receiver settings change: the RealtimeSettings getter returns the new cache
      // without a request.
      _realtimeSettings = settingsChange.Settings;

      if (OnRealtimeSettings != null)
      {
        this.OnRealtimeSettings(settingsChange.Settings, settingsChange.ChangeReasonFlags, settingsChange.ErrorString);
      }
    }

    void WaitForResponse(
      EventWaitHandle eventHandle,
      int waitTimeMS)
    {
      // With the infinite wait every caller passes, WaitOne only ever returns true, so this branch
      // is reached only when a finite time is given. After waking, CheckConnectionTimeOut tells
      // subscribers when the wake came from a connection timeout rather than a reply.
      if (!eventHandle.WaitOne(waitTimeMS, false))
      {
        Logger.Instance.LogDebug("A response from the server to fulfull this request, timed out.");
        return;
      }

      this.CheckConnectionTimeOut();
    }

    /// <summary>
    /// Runs when no PingVersionResponse arrived within _pingResponseTimerInterval. Under the lock
    /// it drops the timer, frees every blocked command and reports ServerTimeout. It then marks the
    /// device disconnected and the recording stopped where needed, and finally disconnects.
    /// </summary>
    void OnPingResponseExpired(object stateInfo)
    {
      lock (_pingResponseAccess)
      {
        #region Check if we disposed the _pingResponseTimer in HandlePingVersionResponseData
        if (_pingResponseTimer == null)
        {
          // If we got here it means HandlePingVersionResponseData was called
          // sometime after this method was entered but before "lock (_pingResponseAccess)"
          // above was met.
          Logger.Instance.LogDebug("OnPingResponseExpired fired unexpectedly.");
          return;
        }

        if (_pingResponseTimer != null)
        {
          _pingResponseTimer.Dispose();
          _pingResponseTimer = null;
        }
        #endregion

        if (this.Connection == null)
          return;

        // release our waiting response
        this.ReleaseWaitingResponses();

        Logger.Instance.LogDebug("Server is not responding, disconnecting...");

        if (this.OnErrorStatus != null)
        {
          this.OnErrorStatus(ErrorStatus.ErrorStatus_ServerTimeout, "The connection to the server has timed out.");
        }

        // The device event is raised only when the state actually changes, so a receiver already
        // marked disconnected gets no repeat event.
        if (_deviceStatus != DeviceStatus.DeviceStatus_Disconnected)
        {
          _connectionStatus = ConnectionStatus.ConnectionStatus_Idle;
          _deviceStatus = DeviceStatus.DeviceStatus_Disconnected;

          if (this.OnDeviceStatus != null)
          {
            this.OnDeviceStatus(_connectionStatus, _deviceStatus);
          }
        }

        // Only an active recording is turned to Stopped; other logging states are left unchanged.
        if (_loggingStatus == LoggingStatusType.LoggingStatusType_Recording)
        {
          _loggingStatus = LoggingStatusType.LoggingStatusType_Stopped;

          if (OnLoggingStatus != null)
          {
            this.OnLoggingStatus(_loggingStatus);
          }
        }

        // Disconnect is called last, after subscribers have been told, while the lock is still
        // held.
        this.Connection.Disconnect();
      }
    }

    /// <summary>
    /// Runs _idleTimerInterval after OnConnectionIdle armed the idle timer. It keeps at most one
    /// ping outstanding: if a ping timer already exists, it only drops the idle timer.
    /// </summary>
    void OnIdleTimerExpired(
      object stateInfo)
    {
      lock (_pingResponseAccess)
      {
        #region Check for a pending ping
        if (_pingResponseTimer != null)
        {
          // A ping is already awaiting its response, no need to send another one.
          if (_idleTimer != null)
          {
            _idleTimer.Dispose();
            _idleTimer = null;
          }
          return;
        }

        // A null idle timer means OnConnectionData disposed it because data arrived while this
        // callback was starting, so no ping is needed.
        if (_idleTimer == null)
        {
          Logger.Instance.LogDebug("OnIdleTimerExpired fired unexpectedly.");
          return;
        }
        #endregion

        // close our idle timer, we are no longer idle.
        if (this.Connection == null)
        {
          // The connection is already gone, so the idle timer is dropped and nothing is sent.
          if (_idleTimer != null)
          {
            _idleTimer.Dispose();
            _idleTimer = null;
          }

          return;
        }

        Logger.Instance.LogDebug("Sending ping to server...");
        this.Connection.Send(PacketFrame.ToPingVersionPacket(Assembly.GetExecutingAssembly().GetName().Version));

        // The ping timer is armed while this method still holds the lock that
        // HandlePingVersionResponseData takes. A quick reply therefore cannot be handled before
        // this field is set.
        _pingResponseTimer = new System.Threading.Timer(new TimerCallback(OnPingResponseExpired), null, _pingResponseTimerInterval, _maximumResponseInterval);

        // close our idle timer, we are no longer idle.
        if (_idleTimer != null)
        {
          _idleTimer.Dispose();
          _idleTimer = null;
        }
      }
    }

    protected override void OnConnectionIdle()
    {
      // Arms a one-shot idle timer only when none is pending, so repeated idle notifications do
      // not restart the 10 second countdown.
      if (_idleTimer != null)
        return;

      _idleTimer = new System.Threading.Timer(new TimerCallback(OnIdleTimerExpired), null, _idleTimerInterval, _maximumResponseInterval);
    }

    /// <summary>
    /// Event OnConnectionTimeout
    /// </summary>
    protected override void OnConnectionTimeout()
    {
      // The queue is stopped first so that no more status events are raised after the timeout. The
      // latch is then set, so CheckConnectionTimeOut reports the timeout both here and in each
      // WaitForResponse that wakes.
      _dataObjectQueue.Stop();
      _connectionTimeoutEvent.Set();

      // release our waiting responses
      this.ReleaseWaitingResponses();

      this.CheckConnectionTimeOut();
    }

    /// <summary>
    /// Event OnServerDisconnect
    /// </summary>
    /// <param name="connection">A <see cref="Connection">Connection object</see>
    /// that defines the current connection to the server that disconnected.</param>
    protected override void OnConnectionClosed(
      Connection connection)
    {
      // The same stop-and-release sequence as a timeout, except the timeout latch is not set, so
      // callers that wake get no timeout report.
      _dataObjectQueue.Stop();

      // Server closed the connection or the server is not responding (disconnect),
      // cleanup our connection
      this.Connection.Send(GNSSPacketConverter.ToPacket(new RequestOperation(RequestOperation.RequestType.EndConnection)));
      this.ReleaseConnection();

      // release our waiting responses
      this.ReleaseWaitingResponses();
    }

    #endregion

    #region Helpers

    void ReleaseWaitingResponses()
    {
      // Sets every command event except the timeout latch. Because they are manual-reset, each
      // stays set until its command resets it before the next send.
      _authorizeEvent.Set();
      _connectEvent.Set();
      _disconnectEvent.Set();
      _resetEvent.Set();
      _receiverSettingsEvent.Set();
      _realtimeSettingsEvent.Set();
      _rtkRadioFrequencyListEvent.Set();
      _replayFileEvent.Set();
      _debugLevelEvent.Set();
      _debugFileEvent.Set();
      _addRecogniserEvent.Set();
      _setDataCollectorInfoEvent.Set();
      _setAntennaInfoEvent.Set();
      _setPPAInfoEvent.Set();
      _startLoggingEvent.Set();
      _stopLoggingEvent.Set();
      _installRTXSubscriptionEvent.Set();
    }

    bool CheckConnection()
    {
      // Reports any pending timeout first, then judges connectivity only by whether Connection is
      // non-null.
      this.CheckConnectionTimeOut();

      if (this.Connection == null)
      {
        return false;
      }

      return true;
    }

    void CheckConnectionTimeOut()
    {
      // A non-blocking poll that returns at once unless OnConnectionTimeout has set the latch.
      if (!_connectionTimeoutEvent.WaitOne(0, false))
        return;

      string message = "The connection to the server has timed out.";

      // Raises a disconnected device status and a ServerTimeout error every time it runs while the
      // latch is set, whether called from CheckConnection or from WaitForResponse.
      if (this.OnDeviceStatus != null)
        this.OnDeviceStatus(ConnectionStatus.ConnectionStatus_Idle, DeviceStatus.DeviceStatus_Disconnected);
      if (this.OnErrorStatus != null)
        this.OnErrorStatus(ErrorStatus.ErrorStatus_ServerTimeout, message);

      Logger.Instance.LogDebug(message);
    }

    #endregion
  }

  #endregion
}
