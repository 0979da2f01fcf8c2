/*
 * Serves one client over a Connection. Incoming bytes are framed into packets, and each packet is
 * dispatched by its ID to a call on a local ActiveGNSS interop receiver, with an answer packet
 * sent back. Receiver events are converted to packets and pushed to the client as they fire, from
 * the receiver's thread. All writes share one lock with the ping timer, which starts when the link
 * goes idle and stops as soon as data arrives. Disposing stops pinging and disconnects the
 * receiver before the base connection is disposed.
 */
using System;
using System.Reflection;
using System.Threading;

using GNSSServerProxy;
using GNSSServerProxy.Operations;
using Fake = GNSSServerProxy.ActiveGNSS;
using Real = Interop.ActiveGNSS;

namespace GNSSServer
{
    /// <summary>
    /// The server side of one client session. It runs every operation the client sends on a
    /// receiver of its own and answers it, and sends every receiver event to the client as a
    /// packet.
    /// </summary>
    internal class ClientConnection : Connection
    {
        public delegate void ClientConnectionHandler(ClientConnection connection);

        /// <summary>
        /// Raised with this connection when the base connection reports that it closed, so the
        /// owner can drop or replace it.
        /// </summary>
        public event ClientConnectionHandler ConnectionClosed;
        /// <summary>
        /// Raised only for a Terminate packet carrying the server's GUID.
        /// </summary>
        public event ClientConnectionHandler ConnectionTerminateRequest;

        /// <summary>
        /// Guards both writes to the link and the creation and disposal of _pingTimer, so a ping
        /// never interleaves with an answer or an event.
        /// </summary>
        private readonly object _sendAccess = new object();
        /// <summary>
        /// ReadPacket is fed one byte at a time, so this instance keeps the partial packet between
        /// reads; a packet split across two reads is still assembled.
        /// </summary>
        private readonly PacketFrame _packetFrame = new PacketFrame();
        /// <summary>
        /// Set to null in Dispose after Disconnect, and each packet handler reaches the receiver
        /// through this field.
        /// </summary>
        private Real.GNSSReceiver _receiver = new Real.GNSSReceiver();
        /// <summary>
        /// Null while no ping is pending. It is created on idle and disposed when data arrives or
        /// the connection is disposed.
        /// </summary>
        private Timer _pingTimer;

        public ClientConnection()
        {
            OnConnectionData += HandleConnectionData;
            // A client that went away without a word is noticed only by writing to it: the idle
            // client is pinged every 2 s until it sends again, and a failed ping ends the link, so
            // the next client is served.
            OnConnectionIdle += () =>
            {
                // The lock and null test together mean repeated idle notices start only one timer,
                // whose first ping comes 2 s after the first notice.
                lock (_sendAccess)
                    if (_pingTimer == null)
                        _pingTimer = new Timer(state => SendPacket(PacketFrame.ToPingVersionPacket(Assembly.GetExecutingAssembly().GetName().Version)), null, 2000, 2000);
            };
            // Hands the base's close notice on as this class's event, passing this connection.
            OnConnectionClosed += (connection) =>
            {
                if (ConnectionClosed != null)
                    ConnectionClosed(this);
            };

            // The receiver's events are attached through its events interface. Each handler
            // converts the event's data with the server-side converter and sends it at once.
            Real.IGNSSReceiverEvents_Event events = _receiver;
            events.OnDeviceStatus += (connectionStatus, deviceStatus) => SendPacket(GNSSPacketConverter.ToPacket(connectionStatus, deviceStatus));
            events.OnAntennaStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnErrorStatus += (status, message) => SendPacket(GNSSPacketConverter.ToPacket(status, message));
            events.OnReceiverStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnReceiverCapabilities += (capabilities) => SendPacket(GNSSPacketConverter.ToPacket(capabilities));
            // Settings events carry the interop settings object. It is converted to the proxy type
            // and wrapped with the change flags and error, and then the proxy-side converter packs
            // it.
            events.OnReceiverSettings += (settings, flags, error) => SendPacket(Fake.GNSSPacketConverter.ToPacket(
                new ReceiverSettingsChange(GNSSObjectConverter.ToFakeReceiverSettings(settings), flags, error)));
            events.OnDeviceTime += (time) => SendPacket(GNSSPacketConverter.ToPacket(time));
            events.OnPosition += (position) => SendPacket(GNSSPacketConverter.ToPacket(position));
            events.OnConstellation += (constellation) => SendPacket(GNSSPacketConverter.ToPacket(constellation));
            // Realtime settings follow the same conversion and wrapping as receiver settings.
            events.OnRealtimeSettings += (settings, flags, error) => SendPacket(Fake.GNSSPacketConverter.ToPacket(
                new RealtimeSettingsChange(GNSSObjectConverter.ToFakeRealtimeSettings(settings), flags, error)));
            events.OnRTCCapabilities += (capabilities) => SendPacket(GNSSPacketConverter.ToPacket(capabilities));
            events.OnRTCStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnRTCCorrectionDetails += (corrections) => SendPacket(GNSSPacketConverter.ToPacket(corrections));
            events.OnOmniSTARStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnExternalStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnSBASStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnRTKRadioStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnRTKRadioErrorInfo += (errorInfo) => SendPacket(GNSSPacketConverter.ToPacket(errorInfo));
            events.OnRTKRadioFrequency += (frequency) => SendPacket(GNSSPacketConverter.ToPacket(frequency));
            events.OnITRFEpochStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnRTXSubscriptionStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
            events.OnLoggingStatus += (status) => SendPacket(GNSSPacketConverter.ToPacket(status));
        }

        protected override void Dispose(bool disposing)
        {
            // Pinging stops first, so the timer thread cannot write while the receiver and link
            // are torn down.
            if (disposing)
                StopPing();
            if (disposing && _receiver != null)
            {
                // Disconnect runs before the field is cleared, so the receiver is released even if
                // the base Dispose fails.
                _receiver.Disconnect();
                _receiver = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Events come from the receiver's thread and answers from the reading thread; one packet
        /// is written at a time.
        /// </summary>
        private void SendPacket(byte[] packet)
        {
            // A converter that yields no packet gives null, and nothing is sent for it.
            if (packet == null)
                return;
            // Callers run on the reading thread, the receiver's event thread and the ping timer
            // thread.
            lock (_sendAccess)
                Send(packet);
        }

        private void StopPing()
        {
            lock (_sendAccess)
            {
                // The timer is disposed and the field cleared under the same lock that
                // OnConnectionIdle takes, so a new timer can be created cleanly on the next idle.
                if (_pingTimer != null)
                    _pingTimer.Dispose();
                _pingTimer = null;
            }
        }

        private void HandleConnectionData(byte[] streamData)
        {
            // Any data from the client shows it is alive, so pinging stops until the link goes
            // idle again.
            StopPing();
            foreach (byte data in streamData)
            {
                // Returns null until the byte completes a packet; one read can complete several
                // packets, and each is handled in turn.
                byte[] packet = _packetFrame.ReadPacket(data);
                if (packet == null)
                    continue;
                // A failure in one packet is logged and the remaining bytes are still framed, so
                // one bad packet neither ends the read nor loses the packets behind it.
                try
                {
                    HandlePacket(packet);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogFatal(ex);
                }
            }
        }

        /// <summary>
        /// The client waits for the answer to every operation, so each one is answered, also when
        /// its packet could not be read.
        /// </summary>
        private void HandlePacket(byte[] packet)
        {
            switch (PacketFrame.FromPacketID(packet))
            {
                case PacketID.Terminate:
                    // The packet's GUID must equal the server's terminate GUID, and a listener
                    // must be attached. Otherwise the packet is ignored and gets no answer.
                    if (new Guid(PacketFrame.TERMINATE_SERVER_GUID).Equals(PacketFrame.FromTerminatePacket(packet)) && ConnectionTerminateRequest != null)
                        ConnectionTerminateRequest(this);
                    break;

                case PacketID.PingVersion:
                    // A ping from the client is answered with this assembly's version.
                    SendPacket(PacketFrame.ToPingVersionResponsePacket(Assembly.GetExecutingAssembly().GetName().Version));
                    break;

                case PacketID.AuthorizationOperation:
                    {
                        AuthorizationOperation operation = GNSSPacketConverter.ToAuthorizationOperation(packet);
                        // The message is preset because, when the packet does not convert, the &&
                        // skips Authorize and the answer is false with this text. When Authorize
                        // runs, its out value replaces the message.
                        string message = "Invalid authorization request.";
                        bool result = operation != null && _receiver.Authorize(operation.AuthorizationData, out message);
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new AuthorizationOperationResponse(result, message)));
                    }
                    break;

                case PacketID.ReceiverOperation:
                    {
                        ReceiverOperation operation = GNSSPacketConverter.ToReceiverOperation(packet);
                        // An unreadable packet becomes None, which calls nothing but is still
                        // answered with None.
                        ReceiverOperation.OperationType type = operation == null ? ReceiverOperation.OperationType.None : operation.Operation;
                        if (type == ReceiverOperation.OperationType.Connect)
                            _receiver.Connect();
                        else if (type == ReceiverOperation.OperationType.Disconnect)
                            _receiver.Disconnect();
                        else if (type == ReceiverOperation.OperationType.Reset)
                            _receiver.Reset();
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new ReceiverOperationResponse(type)));
                    }
                    break;

                case PacketID.DebugLevelOperation:
                    {
                        DebugLevelOperation operation = GNSSPacketConverter.ToDebugLevelOperation(packet);
                        if (operation != null)
                            _receiver.DebugLevel = GNSSObjectConverter.ToDebugLevelType(operation.DebugLevel);
                        // The answer names only the operation type, not whether the level was
                        // applied.
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new DebugOperationResponse(DebugOperationResponse.OperationType.DebugLevel)));
                    }
                    break;

                case PacketID.DebugFileOperation:
                    {
                        // An unreadable packet leaves the debug file unchanged and is still
                        // answered.
                        DebugFileOperation operation = GNSSPacketConverter.ToDebugFileOperation(packet);
                        if (operation != null)
                            _receiver.DebugFile = operation.DebugFile;
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new DebugOperationResponse(DebugOperationResponse.OperationType.DebugFile)));
                    }
                    break;

                case PacketID.RequestOperation:
                    HandleRequest(GNSSPacketConverter.ToRequestOperation(packet));
                    break;

                case PacketID.LoggingOperation:
                    {
                        LoggingOperation operation = GNSSPacketConverter.ToLoggingOperation(packet);
                        // Only a readable Start starts logging. Any other packet, including an
                        // unreadable one, is answered as StopLogging, but logging actually stops
                        // only for a readable Stop.
                        if (operation != null && operation.Operation == LoggingOperation.OperationType.Start)
                        {
                            _receiver.StartLogging(operation.Filename);
                            SendPacket(Fake.GNSSPacketConverter.ToPacket(new LoggingOperationResponse(LoggingOperationResponse.OperationType.StartLogging)));
                        }
                        else
                        {
                            if (operation != null && operation.Operation == LoggingOperation.OperationType.Stop)
                                _receiver.StopLogging();
                            SendPacket(Fake.GNSSPacketConverter.ToPacket(new LoggingOperationResponse(LoggingOperationResponse.OperationType.StopLogging)));
                        }
                    }
                    break;

                case PacketID.SetDataCollectorInfoOperation:
                    {
                        SetDataCollectorInfoOperation operation = GNSSPacketConverter.ToSetDataCollectorInfoOperation(packet);
                        if (operation != null)
                            _receiver.SetDataCollectorInfo(operation.ID, operation.SerialNumber);
                        // The data collector, antenna and PPA info operations are all answered
                        // with a logging response naming their own type.
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new LoggingOperationResponse(LoggingOperationResponse.OperationType.SetDataCollectorInfo)));
                    }
                    break;

                case PacketID.SetAntennaInfoOperation:
                    {
                        SetAntennaInfoOperation operation = GNSSPacketConverter.ToSetAntennaInfoOperation(packet);
                        if (operation != null)
                            _receiver.SetAntennaInfo(operation.AntennaCode, operation.AntennaID, operation.Height);
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new LoggingOperationResponse(LoggingOperationResponse.OperationType.SetAntennaInfo)));
                    }
                    break;

                case PacketID.SetPPAInfoOperation:
                    {
                        SetPPAInfoOperation operation = GNSSPacketConverter.ToSetPPAInfoOperation(packet);
                        if (operation != null)
                            _receiver.SetPPAInfo(operation.BaselineLength, operation.ElevationMask, operation.UseGLONASS);
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new LoggingOperationResponse(LoggingOperationResponse.OperationType.SetPPAInfo)));
                    }
                    break;

                case PacketID.ReplayFileOperation:
                    {
                        ReplayFileOperation operation = GNSSPacketConverter.ToReplayFileOperation(packet);
                        if (operation != null)
                            _receiver.ReplayFile = operation.ReplayFile;
                        // The replay file and recogniser operations are answered with debug
                        // responses naming their type.
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new DebugOperationResponse(DebugOperationResponse.OperationType.ReplayFile)));
                    }
                    break;

                case PacketID.AddRecogniserOperation:
                    {
                        AddRecogniserOperation operation = GNSSPacketConverter.ToAddRecogniserOperation(packet);
                        if (operation != null)
                            _receiver.AddRecogniser(GNSSObjectConverter.ToDeviceProtocolType(operation.Protocol));
                        SendPacket(Fake.GNSSPacketConverter.ToPacket(new DebugOperationResponse(DebugOperationResponse.OperationType.AddRecogniser)));
                    }
                    break;

                case PacketID.InstallRTXSubscriptionOperation:
                    {
                        InstallRTXSubscriptionOperation operation = GNSSPacketConverter.ToInstallRTXSubscriptionOperation(packet);
                        if (operation != null)
                            _receiver.InstallRTXSubscription(operation.SubscriptionKey);
                        // The answer is a bare packet holding only its ID.
                        SendPacket(PacketFrame.ToPacket(PacketID.InstallRTXSubscriptionOperationResponse));
                    }
                    break;

                // Settings from the client are applied to the receiver, and what the receiver
                // then holds is sent back as the answer.
                case PacketID.ReceiverSettings:
                    {
                        // Settings that fail to convert leave the receiver unchanged, and its
                        // current settings are still sent back.
                        Fake.ReceiverSettings settings = Fake.GNSSPacketConverter.ToReceiverSettings(packet);
                        if (settings != null)
                            _receiver.ReceiverSettings = GNSSObjectConverter.ToReceiverSettings(settings);
                        SendPacket(GNSSPacketConverter.ToPacket(_receiver.ReceiverSettings));
                    }
                    break;

                case PacketID.RealtimeSettings:
                    {
                        Fake.RealtimeSettings settings = Fake.GNSSPacketConverter.ToRealtimeSettings(packet);
                        // As with receiver settings, the realtime answer is read back from the
                        // receiver after the set.
                        if (settings != null)
                            _receiver.RealtimeSettings = GNSSObjectConverter.ToRealtimeSettings(settings);
                        SendPacket(GNSSPacketConverter.ToPacket(_receiver.RealtimeSettings));
                    }
                    break;
            }
        }

        private void HandleRequest(RequestOperation request)
        {
            // A request that could not be read is dropped without an answer.
            if (request == null)
                return;

            switch (request.Type)
            {
                case RequestOperation.RequestType.EndConnection:
                    // Ends the link without an answer packet, and the base close notice then
                    // raises ConnectionClosed.
                    Disconnect();
                    break;

                case RequestOperation.RequestType.LoggingStatus:
                    // The status, settings and frequency-list requests are each answered with the
                    // receiver's current value.
                    SendPacket(GNSSPacketConverter.ToPacket(_receiver.LoggingStatus));
                    break;

                case RequestOperation.RequestType.ReceiverSettings:
                    SendPacket(GNSSPacketConverter.ToPacket(_receiver.ReceiverSettings));
                    break;

                case RequestOperation.RequestType.RealtimeSettings:
                    SendPacket(GNSSPacketConverter.ToPacket(_receiver.RealtimeSettings));
                    break;

                case RequestOperation.RequestType.RTKRadioFrequencyList:
                    // The frequency list is wrapped in one object so that the proxy-side converter
                    // can pack it.
                    SendPacket(Fake.GNSSPacketConverter.ToPacket(new RTKRadioFrequencyListWrapper(_receiver.RTKRadioFrequencyList)));
                    break;
            }
        }
    }
}
