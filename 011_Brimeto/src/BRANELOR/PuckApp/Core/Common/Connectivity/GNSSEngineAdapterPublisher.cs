namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
    using System.Collections.ObjectModel;
    using Brimeto.BRANELOR.GalneNix.Oyster;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
    using Brimeto.BRANELOR.GalneNix.CoralReef;
    using System;

    /// <summary>
    /// Relays receiver events to subscribers through one shared object, so that consumers depend on
    /// this class rather than on the GNSS engine. It also keeps the last hardware status for anyone
    /// who subscribes after that status was sent.
    /// </summary>
    public class GNSSEngineAdapterPublisher : IDisposable
    {
        /// <summary>
        /// Occurs when receiver is connected.
        /// </summary>
        public event ProtectedEventHandler<IReceiverInfo, IReceiverCapabilities> Connected;

        /// <summary>
        /// Occurs when receiver failed to connect.
        /// </summary>
        public event ProtectedEventHandler<ConnectFailedReason> ConnectFailed;

        /// <summary>
        /// Occurs when receiver is disconnected.
        /// </summary>
        public event ProtectedEventHandler<DisconnectedReason> Disconnected;

        /// <summary>
        /// Occurs when GNSS Engine loses connection to receiver.
        /// </summary>
        public event ProtectedEventHandler TimeoutOccurred;

        /// <summary>
        /// Occurs when receiver returns hardware status.
        /// </summary>
        public event ProtectedEventHandler<IHardwareStatus> HardwareStatusReceived;

        /// <summary>
        /// Occurs when receiver returns GPS week and time in milliseconds.
        /// </summary>
        public event ProtectedEventHandler<IWeekTime> WeekTimeReceived;

        /// <summary>
        /// Occurs when receiver returns tracking state.
        /// </summary>
        public event ProtectedEventHandler<ITrackingState> TrackingStateReceived;

        /// <summary>
        /// Occurs when receiver returns position solution.
        /// </summary>
        public event ProtectedEventHandler<IPositionSolution> PositionSolutionReceived;

        /// <summary>
        /// Occurs when receiver returns RTC subscription status status.
        /// </summary>
        public event ProtectedEventHandler<IRTCStatus> RTCStatusReceived;

        /// <summary>
        /// Occurs when receiver returns RTC Internet status.
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusInternet> InternetStatusReceived;

        /// <summary>
        /// Occurs when receiver returns RTC OmniSTAR status.
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusOmniSTAR> OmniSTARStatusReceived;

        /// <summary>
        /// Occurs when receiver returns RTC SBAS status.
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusSBAS> SBASStatusReceived;

        /// <summary>
        /// Occurs when receiver returns reference frame epoch status (received on ReceiverConnected and)
        /// when it's changed.
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusITRFEpoch> ITRFEpochStatusReceived;

        /// <summary>
        /// Occurs when receiver returns RTX subscription status.
        /// </summary>
        public event ProtectedEventHandler<ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription>> RTXSubscriptionStatusReceived;

        /// <summary>
        /// Occurs when position filtering mode is changed.
        /// </summary>
        public event ProtectedEventHandler<PositionFilteringType> PositionFilteringChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="GNSSEngineAdapterPublisher"/> class.
        /// </summary>
        public GNSSEngineAdapterPublisher()
        {
            // Filtering starts as None until a new mode is published.
            this.PositionFiltering = PositionFilteringType.None;
            // HardwareStatus stays null until the first status arrives, so readers must handle
            // null before then.
            this.HardwareStatus = null;
        }

        /// <summary>
        /// Gets position filtering mode.
        /// </summary>
        public PositionFilteringType PositionFiltering { get; private set; }

        /// <summary>
        /// Gets or sets the last hardware status received from receiver.
        /// </summary>
        public IHardwareStatus HardwareStatus { get; set; }

        /// <summary>
        /// Publishes the connected event.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="capabilities">The capabilities.</param>
        public void PublishConnected(IReceiverInfo info, IReceiverCapabilities capabilities)
        {
            // Info and capabilities go out in a single event, so a subscriber gets both at the
            // moment of connection without making a second query.
            this.Connected.Publish(info, capabilities);
        }

        /// <summary>
        /// Publishes the connect failed.
        /// </summary>
        /// <param name="reason">The reason.</param>
        public void PublishConnectFailed(ConnectFailedReason reason)
        {
            this.ConnectFailed.Publish(reason);
        }

        /// <summary>
        /// Publishes the disconnected.
        /// </summary>
        /// <param name="disconnectedReason">The disconnected reason.</param>
        public void PublishDisconnected(DisconnectedReason disconnectedReason)
        {
            this.Disconnected.Publish(disconnectedReason);
        }

        /// <summary>
        /// Publishes the timeout occurred.
        /// </summary>
        public void PublishTimeoutOccurred()
        {
            // A timeout carries no payload, so subscribers can only react to the fact that it
            // happened. The reason is not available.
            this.TimeoutOccurred.Publish();
        }

        /// <summary>
        /// Publishes the hardware status.
        /// </summary>
        /// <param name="hardwareStatus">The hardware status.</param>
        public void PublishHardwareStatus(IHardwareStatus hardwareStatus)
        {
            // Store the status before publishing it. A handler that reads HardwareStatus instead
            // of its argument then sees the same value it was given. If the order were reversed,
            // that handler would see the previous status, or null on the first call.
            this.HardwareStatus = hardwareStatus;
            // The argument is passed through unchanged, so a null status is both stored and
            // published.
            this.HardwareStatusReceived.Publish(hardwareStatus);
        }

        /// <summary>
        /// Publishes the week time.
        /// </summary>
        /// <param name="weekTime">The week time.</param>
        public void PublishWeekTime(IWeekTime weekTime)
        {
            this.WeekTimeReceived.Publish(weekTime);
        }

        /// <summary>
        /// Publishes the state of the tracking.
        /// </summary>
        /// <param name="trackingState">State of the tracking.</param>
        public void PublishTrackingState(ITrackingState trackingState)
        {
            this.TrackingStateReceived.Publish(trackingState);
        }

        /// <summary>
        /// Publishes the position solution.
        /// </summary>
        /// <param name="positionSolution">The position solution.</param>
        public void PublishPositionSolution(IPositionSolution positionSolution)
        {
            this.PositionSolutionReceived.Publish(positionSolution);
        }


        /// <summary>
        /// Publishes the RTC status.
        /// <param name="rtcStatus">The rtc status.</param>
        /// </summary>
        public void PublishRTCStatus(IRTCStatus rtcStatus)
        {
            this.RTCStatusReceived.Publish(rtcStatus);
        }

        /// <summary>
        /// Publishes the internet status.
        /// </summary>
        /// <param name="internetStatus">The internet status.</param>
        public void PublishInternetStatus(IRTCStatusInternet internetStatus)
        {
            this.InternetStatusReceived.Publish(internetStatus);
        }

        /// <summary>
        /// Publishes the OmniSTAR status.
        /// </summary>
        /// <param name="omnistarStatus">The OmniSTAR status.</param>
        public void PublishOmniSTARStatus(IRTCStatusOmniSTAR omnistarStatus)
        {
            this.OmniSTARStatusReceived.Publish(omnistarStatus);
        }

        /// <summary>
        /// Publishes the SBAS status.
        /// </summary>
        /// <param name="sbasStatus">The SBAS status.</param>
        public void PublishSBASStatus(IRTCStatusSBAS sbasStatus)
        {
            this.SBASStatusReceived.Publish(sbasStatus);
        }

        /// <summary>
        /// Publishes the ITRF Epoch status.
        /// </summary>
        /// <param name="itrfEpochStatus">The ITRF epoch status.</param>
        public void PublishITRFEpochStatus(IRTCStatusITRFEpoch itrfEpochStatus)
        {
            this.ITRFEpochStatusReceived.Publish(itrfEpochStatus);
        }

        /// <summary>
        /// Publishes the RTX subscription status.
        /// </summary>
        /// <param name="rtxSubscriptionStatus">The RTX subscription status.</param>
        public void PublishRTXSubscriptionStatus(ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> rtxSubscriptionStatus)
        {
            // The status is keyed by RTXType, with at most one subscription status per type. The
            // dictionary is read-only, so subscribers cannot change what other handlers receive.
            this.RTXSubscriptionStatusReceived.Publish(rtxSubscriptionStatus);
        }

        public void PublishPositionFilteringChanged(PositionFilteringType filteringType)
        {
            // The new mode is stored, then published to subscribers.
            this.PositionFiltering = filteringType;
            this.PositionFilteringChanged.Publish(filteringType);
        }

        /// <summary>
        /// Nothing is released here, and handlers stay attached to these events until their owners
        /// unsubscribe.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed for this instance, so the runtime will not run a
            // finalizer for it.
            GC.SuppressFinalize(this);
        }
    }
}
