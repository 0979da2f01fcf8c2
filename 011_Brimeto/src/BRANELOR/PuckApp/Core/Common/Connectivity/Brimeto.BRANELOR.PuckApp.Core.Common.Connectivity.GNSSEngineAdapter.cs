namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
    using System;
    using Brimeto.BRANELOR.GalneNix.CoralReef.Connections;
    using Brimeto.BRANELOR.GalneNix.Oyster;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.ReceivedData;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;
    using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.SendData;
    using System.Collections.ObjectModel;
    using Brimeto.BRANELOR.GalneNix.CoralReef;

    /// <summary>
    /// Adapter class for IGNSSEngine.  Package up the many properties and events from the
    /// components of the API into a single interface
    /// </summary>
    public class GNSSEngineAdapter : IGNSSEngineAdapter, IGNSSEngine, IGNSSEngineCore, IReceiverStatusEvents, IEpochDataEvents, IRealtimeStatusEvents, IDisposable, IGNSSEngineConnection
    {
        /// <summary>
        /// The default publisher of events.  By default, every event fired by the
        /// component interfaces are captured and published as events from this adapter.
        /// When a filter is installed, then the responsibility for publishing events may
        /// be transferred to the filter.
        /// </summary>
        private GNSSEngineAdapterPublisher _publisher;

        /// <summary>
        /// A filter that may be installed.
        /// </summary>
        private IGNSSEngineAdapterFilter _filter;

        /// <summary>
        /// The GNSS Engine
        /// </summary>
        private GNSSEngine _gnssEngine;

        /// <summary>
        /// Initialise the object.
        /// </summary>
        public GNSSEngineAdapter()
        {
            _publisher = new GNSSEngineAdapterPublisher();
            _gnssEngine = new GNSSEngine();

            // subscribe to the events contained in the modules
            this.SubscribeToEvents();
        }

        #region IGNSSEngineAdapter Members

        /// <summary>
        /// Event fired when connection with a receiver is made
        /// </summary>
        public event ProtectedEventHandler<IReceiverInfo, IReceiverCapabilities> Connected;

        /// <summary>
        /// Event fired when a connection fails
        /// </summary>
        public event ProtectedEventHandler<ConnectFailedReason> ConnectFailed;

        /// <summary>
        /// Event fired when disconnected
        /// </summary>
        public event ProtectedEventHandler<DisconnectedReason> Disconnected;

        /// <summary>
        /// Event fired when hardware status is received
        /// </summary>
        public event ProtectedEventHandler<IHardwareStatus> HardwareStatusReceived;

        /// <summary>
        /// Event fired when data containing time information is received
        /// </summary>
        public event ProtectedEventHandler<IWeekTime> WeekTimeReceived;

        /// <summary>
        /// Event fired when data containing tracking state is received
        /// </summary>
        public event ProtectedEventHandler<ITrackingState> TrackingStateReceived;

        /// <summary>
        /// Event fired when a position solution is received
        /// </summary>
        public event ProtectedEventHandler<IPositionSolution> PositionSolutionReceived;

        /// <summary>
        /// Event fired when general RTC status data s received
        /// </summary>
        public event ProtectedEventHandler<IRTCStatus> RTCStatusReceived;

        /// <summary>
        /// Event fired when Internet status is received
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusInternet> InternetStatusReceived;

        /// <summary>
        /// Event fired when OmniSTAR status is received
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusOmniSTAR> OmniSTARStatusReceived;

        /// <summary>
        /// Event fired when SBAS status is received
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusSBAS> SBASStatusReceived;

        /// <summary>
        /// Event when ITRFEpoch status is received
        /// </summary>
        public event ProtectedEventHandler<IRTCStatusITRFEpoch> ITRFEpochStatusReceived;

        /// <summary>
        /// RTX subscription status received
        /// </summary>
        public event ProtectedEventHandler<ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription>> RTXSubscriptionStatusReceived;

        /// <summary>
        /// position filtering changed event
        /// </summary>
        public event ProtectedEventHandler<PositionFilteringType> PositionFilteringChanged;

        /// <summary>
        /// Gets a value indicating whether a receiver is currently connected
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Every state property follows this rule: with a filter installed, the value comes
                // from the filter rather than the engine, so readers see the same view that the
                // published events reflect.
                if (_filter == null)
                {
                    return _gnssEngine.IsConnected;
                }

                return _filter.IsConnected;
            }
        }

        /// <summary>
        /// Gets the ReceiverInfo of the connected receiver.  Returns NULL if a receiver
        /// is not connected
        /// </summary>
        public IReceiverInfo ReceiverInfo
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.ReceiverInfo;
                }

                return _filter.ReceiverInfo;
            }
        }

        /// <summary>
        /// Gets the ReceiverCapabilities of the connected receiver.   Returns NULL if a
        /// receiver is not connected
        /// </summary>
        public IReceiverCapabilities ReceiverCapabilities
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.ReceiverCapabilities;
                }

                return _filter.ReceiverCapabilities;
            }
        }

        /// <summary>
        /// Gets the hardware status as last reported by the connected reciever.  Returns
        /// NULL if a receiver is not connected
        /// </summary>
        public IHardwareStatus HardwareStatus
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.HardwareStatus;
                }

                return _filter.HardwareStatus;
            }
        }

        /// <summary>
        /// Gets the GPS Week Number and Time of last report from connected receiver.
        /// Returns NULL if a receiver is not connected.
        /// </summary>
        public IWeekTime WeekTime
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.WeekTime;
                }

                return _filter.WeekTime;
            }
        }

        /// <summary>
        /// Gets the Satellite tracking state last reported by the connected receiver.
        /// Returns NULL if a receiver is not connected.
        /// </summary>
        public ITrackingState TrackingState
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.TrackingState;
                }

                return _filter.TrackingState;
            }
        }

        /// <summary>
        /// Gets the Position solution last reported by the connected receiver.  Returns
        /// NULL if a receiver is not connected.
        /// </summary>
        public IPositionSolution PositionSolution
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.PositionSolution;
                }

                return _filter.PositionSolution;
            }
        }

        /// <summary>
        /// Gets the general status of the RTC GNSS library last reported by the connected
        /// receiver.  Returns NULL if a receiver is not connected.
        /// </summary>
        public IRTCStatus RTCStatus
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.RTCStatus;
                }

                return _filter.RTCStatus;
            }
        }

        /// <summary>
        /// Gets the Internet status of the RTC GNSS library last reported by the connected
        /// receiver.  Returns NULL if a receiver is not connected.
        /// </summary>
        public IRTCStatusInternet InternetStatus
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.InternetStatus;
                }

                return _filter.InternetStatus;
            }
        }

        /// <summary>
        /// Gets the OmniSTAR status of the RTC GNSS library last reported by the connected
        /// receiver.  Returns NULL if a receiver is not connected.
        /// </summary>
        public IRTCStatusOmniSTAR OmniSTARStatus
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.OmniSTARStatus;
                }

                return _filter.OmniSTARStatus;
            }
        }

        /// <summary>
        /// Gets the SBAS status of the RTC GNSS library last reported by the connected
        /// receiver.  Returns NULL if a receiver is not connected.
        /// </summary>
        public IRTCStatusSBAS SBASStatus
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.SBASStatus;
                }

                return _filter.SBASStatus;
            }
        }

        /// <summary>
        /// Gets the ITRF Epoch status fo the RTC GNSS library last reported by the connected
        /// receiver.  Returns NULL if a receiver is not connected.
        /// </summary>
        public IRTCStatusITRFEpoch ITRFEpochStatus
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.ITRFEpochStatus;
                }

                return _filter.ITRFEpochStatus;
            }
        }

        /// <summary>
        /// Gets the RTX Subscription status of the RTC GNSS library last reported by the
        /// connected receiver.  Returns NULL if a receiver is not connected.
        /// </summary>
        public ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> RTXSubscriptionStatus
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.RTXSubscriptionStatus;
                }

                return _filter.RTXSubscriptionStatus;
            }
        }

        /// <summary>
        /// Gets the current position filtering type.
        /// </summary>
        public PositionFilteringType PositionFiltering
        {
            get
            {
                if (_filter == null)
                {
                    // The position filtering type is held by the publisher rather than the engine,
                    // so without a filter it reflects whatever the publisher last recorded.
                    return _publisher.PositionFiltering;
                }

                return _filter.PositionFiltering;
            }
        }
        #endregion

        #region IGNSSEngine Members

        /// <summary>
        /// Gets or sets the Realtime settings
        /// </summary>
        public IRealtimeSettings RealtimeSettings
        {
            get
            {
                if (_filter == null)
                {
                    return _gnssEngine.RealtimeSettings;
                }

                return _filter.RealtimeSettings;
            }

            set
            {
                // Writes go to the filter when one is installed, so the filter sees every settings
                // change before the engine does.
                if (_filter != null)
                {
                    _filter.RealtimeSettings = value;
                }
                else
                {
                    _gnssEngine.RealtimeSettings = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the filter that wraps this interface
        /// </summary>
        public IGNSSEngineAdapterFilter Filter
        {
            get { return _filter; }
        }
        #region IGNSSEngineAdapter Members

        /// <summary>
        /// Installs an IGNSSEngine filter
        /// </summary>
        /// <param name="filter">
        /// The filter to be installed.  If this value is null, then the default filter
        /// is used.
        /// </param>
        public void InstallFilter(IGNSSEngineAdapterFilter filter)
        {
            // unintialise any existing filter
            if (_filter != null)
            {
                // The field is cleared before Uninitialise runs, so any engine event raised during
                // teardown already routes straight to the publisher instead of into a filter that
                // is being dismantled.
                IGNSSEngineAdapterFilter oldFilter = _filter;
                _filter = null;
                oldFilter.Uninitialise();
            }

            // A null argument leaves no filter installed; every property then reads from the
            // engine and every engine event goes straight to the default publisher.
            if (filter != null)
            {
                // initialise the new filter
                filter.Initialise(_gnssEngine, _publisher);
            }

            // keep the value
            _filter = filter;
        }

        /// <summary>
        /// Connect to a GNSS device using the specified connection object
        /// </summary>
        /// <param name="connection">
        /// Communication link with a receiver.
        /// </param>
        /// <remarks>
        /// This call should be made after installing any filters on the adapter</remarks>
        public void Connect(IConnection connection)
        {
            // Connection is always made on the engine itself, even with a filter installed; the
            // filter should be in place beforehand so that the first connected event is routed
            // through it.
            _gnssEngine.Connect(connection);
        }

        /// <summary>
        /// Install an option that is later returned by a receiver
        /// </summary>
        /// <param name="optionKey">
        /// Hex string containing option key to install</param>
        public void InstallOption(string optionKey)
        {
            _gnssEngine.InstallOption(optionKey);
        }

        /// <summary>
        /// Disconnect from the discovered GNSS device
        /// </summary>
        public void Disconnect()
        {
            _gnssEngine.Disconnect();
        }

        /// <summary>
        /// Reset the discovered GNSS device.  This is equivalent to an end user pressing and
        /// releasing the reset switch.  Normal set up of a receiver will follow e.g. receiver
        /// will not return to low power mode.
        /// </summary>
        public void Reset()
        {
            _gnssEngine.Reset();
        }

        /// <summary>
        /// Shut down the discovered GNSS device.  Normal set up of a receiver will follow
        /// e.g. receiver will not return to low power mode.
        /// </summary>
         public void PowerDown()
         {
            _gnssEngine.PowerDown();
         }
        #endregion

        #region IDisposable Members called at the end of an operation to clean up
        /// <summary>
        /// Implementation of IDisposable
        /// </summary>
        public void Dispose()
        {

            // dispose of our filter
            if (_filter != null)
            {
                // As in InstallFilter, the field is cleared first so that events raised during
                // Uninitialise bypass the filter.
                IGNSSEngineAdapterFilter oldFilter = _filter;
                _filter = null;
                oldFilter.Uninitialise();
            }

            // Handlers are removed before the engine and publisher are disposed, while both fields
            // are still set, because UnsubscribeFromEvents skips any field that is already null.
            this.UnsubscribeFromEvents();

            // get rid of the receiver
            GNSSEngine engine = _gnssEngine;
            // Each field is set to null before Dispose is called on it, so a second call to this
            // method would fail here with a null reference; it is meant to run once.
            _gnssEngine = null;
            engine.Dispose();

            // The publisher is disposed last, so a filter that is uninitialising can still publish
            // through it.
            GNSSEngineAdapterPublisher publisher = _publisher;
            _publisher = null;
            publisher.Dispose();

            // Finished with this object
            System.GC.SuppressFinalize(this);
        }
        #endregion



        #region IGNSSEngine members we do not currently support
        /// <summary>
        /// Configure NMEA settings for NMEA output and which sentences to generate
        /// </summary>
        /// <param name="settings">Current NMEA settings.</param>
        public void ConfigureNMEASettings(INMEASettings settings)
        {
            // NMEA output cannot be configured through this adapter; callers always get
            // NotSupportedException.
            throw new System.NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Install the required event handlers to re-publish events
        /// </summary>
        private void SubscribeToEvents()
        {
            // publisher notifications
            if (_publisher != null)
            {
                // The adapter listens to the publisher so that whatever the publisher raises, from
                // the adapter or from a filter, is re-raised as this adapter's own events.
                // PositionFilteringChanged exists only on the publisher, so it has no matching
                // engine subscription below.
                _publisher.Connected += this.OnPublisherConnected;
                _publisher.ConnectFailed += this.OnPublisherConnectFailed;
                _publisher.Disconnected += this.OnPublisherDisconnected;
                _publisher.HardwareStatusReceived += this.OnPublisherHardwareStatusReceived;
                _publisher.WeekTimeReceived += this.OnPublisherWeekTimeReceived;
                _publisher.TrackingStateReceived += this.OnPublisherTrackingStateReceived;
                _publisher.PositionSolutionReceived += this.OnPublisherPositionSolutionReceived;
                _publisher.RTCStatusReceived += this.OnPublisherRTCStatusReceived;
                _publisher.InternetStatusReceived += this.OnPublisherInternetStatusReceived;
                _publisher.OmniSTARStatusReceived += this.OnPublisherOmniSTARStatusReceived;
                _publisher.SBASStatusReceived += this.OnPublisherSBASStatusReceived;
                _publisher.ITRFEpochStatusReceived += this.OnPublisherITRFEpochStatusReceived;
                _publisher.RTXSubscriptionStatusReceived += this.OnPublisherRTXSubscriptionStatusReceived;
                _publisher.PositionFilteringChanged += this.OnPublisherPositionFilteringChanged;
            }

            // the receiver
            if (_gnssEngine != null)
            {
                // The engine's events are routed through the handlers in the filter region, which
                // choose between the filter and the publisher at the moment each event arrives.
                _gnssEngine.Connected += this.OnConnected;
                _gnssEngine.ConnectFailed += this.OnConnectFailed;
                _gnssEngine.Disconnected += this.OnDisconnected;
                _gnssEngine.HardwareStatusReceived += this.OnHardwareStatusReceived;
                _gnssEngine.WeekTimeReceived += this.OnWeekTimeReceived;
                _gnssEngine.TrackingStateReceived += this.OnTrackingStateReceived;
                _gnssEngine.PositionSolutionReceived += this.OnPositionSolutionReceived;
                _gnssEngine.RTCStatusReceived += this.OnRTCStatusReceived;
                _gnssEngine.InternetStatusReceived += this.OnInternetStatusReceived;
                _gnssEngine.OmniSTARStatusReceived += this.OnOmniSTARStatusReceived;
                _gnssEngine.SBASStatusReceived += this.OnSBASStatusReceived;
                _gnssEngine.ITRFEpochStatusReceived += this.OnITRFEpochStatusReceived;
                _gnssEngine.RTXSubscriptionStatusReceived += this.OnRTXSubscriptionStatusReceived;
            }
        }

        /// <summary>
        /// Remove the required event handlers to re-publish events
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            // the receiver
            if (_gnssEngine != null)
            {
                // Removal runs in the reverse order of subscription, engine first and then
                // publisher, so no new engine event can start a publish after the publisher's
                // handlers are gone.
                _gnssEngine.RTXSubscriptionStatusReceived -= this.OnRTXSubscriptionStatusReceived;
                _gnssEngine.ITRFEpochStatusReceived -= this.OnITRFEpochStatusReceived;
                _gnssEngine.SBASStatusReceived -= this.OnSBASStatusReceived;
                _gnssEngine.OmniSTARStatusReceived -= this.OnOmniSTARStatusReceived;
                _gnssEngine.InternetStatusReceived -= this.OnInternetStatusReceived;
                _gnssEngine.RTCStatusReceived -= this.OnRTCStatusReceived;
                _gnssEngine.PositionSolutionReceived -= this.OnPositionSolutionReceived;
                _gnssEngine.TrackingStateReceived -= this.OnTrackingStateReceived;
                _gnssEngine.WeekTimeReceived -= this.OnWeekTimeReceived;
                _gnssEngine.HardwareStatusReceived -= this.OnHardwareStatusReceived;
                _gnssEngine.Disconnected -= this.OnDisconnected;
                _gnssEngine.ConnectFailed -= this.OnConnectFailed;
                _gnssEngine.Connected -= this.OnConnected;
            }

            // publisher notifications
            if (_publisher != null)
            {
                _publisher.PositionFilteringChanged -= this.OnPublisherPositionFilteringChanged;
                _publisher.RTXSubscriptionStatusReceived -= this.OnPublisherRTXSubscriptionStatusReceived;
                _publisher.ITRFEpochStatusReceived -= this.OnPublisherITRFEpochStatusReceived;
                _publisher.SBASStatusReceived -= this.OnPublisherSBASStatusReceived;
                _publisher.OmniSTARStatusReceived -= this.OnPublisherOmniSTARStatusReceived;
                _publisher.InternetStatusReceived -= this.OnPublisherInternetStatusReceived;
                _publisher.RTCStatusReceived -= this.OnPublisherRTCStatusReceived;
                _publisher.PositionSolutionReceived -= this.OnPublisherPositionSolutionReceived;
                _publisher.TrackingStateReceived -= this.OnPublisherTrackingStateReceived;
                _publisher.WeekTimeReceived -= this.OnPublisherWeekTimeReceived;
                _publisher.HardwareStatusReceived -= this.OnPublisherHardwareStatusReceived;
                _publisher.Disconnected -= this.OnPublisherDisconnected;
                _publisher.ConnectFailed -= this.OnPublisherConnectFailed;
                _publisher.Connected -= this.OnPublisherConnected;
            }
        }

        /// <summary>
        /// Re-publish the connected event
        /// </summary>
        /// <param name="info">
        /// The receiver information
        /// </param>
        /// <param name="capabilities">
        /// The receiver capabilities
        /// </param>
        private void OnPublisherConnected(IReceiverInfo info, IReceiverCapabilities capabilities)
        {
            // Every event raised by this adapter originates here, from the publisher, whether the
            // publisher was called directly by the adapter or by an installed filter; the engine's
            // own events are never forwarded to subscribers directly.
            this.Connected.Publish(info, capabilities);
        }

        /// <summary>
        /// Re-publish the connect failed event
        /// </summary>
        /// <param name="reason">
        /// The connect failure reason
        /// </param>
        private void OnPublisherConnectFailed(ConnectFailedReason reason)
        {
            this.ConnectFailed.Publish(reason);
        }

        /// <summary>
        /// Re-publish the disconnected event
        /// </summary>
        /// <param name="disconnectedReason">
        /// The disconnect reason
        /// </param>
        private void OnPublisherDisconnected(DisconnectedReason disconnectedReason)
        {
            this.Disconnected.Publish(disconnectedReason);
        }

        /// <summary>
        /// Re-publish the hardware status event
        /// </summary>
        /// <param name="hardwareStatus">
        /// The most recent hardware status
        /// </param>
        private void OnPublisherHardwareStatusReceived(IHardwareStatus hardwareStatus)
        {
            this.HardwareStatusReceived.Publish(hardwareStatus);
        }

        /// <summary>
        /// Re-publish the week time event
        /// </summary>
        /// <param name="weekTime">
        /// The most recent week time
        /// </param>
        private void OnPublisherWeekTimeReceived(IWeekTime weekTime)
        {
            this.WeekTimeReceived.Publish(weekTime);
        }

        /// <summary>
        /// Re-publish the tracking state event
        /// </summary>
        /// <param name="trackingState">
        /// The most recent tracking state
        /// </param>
        private void OnPublisherTrackingStateReceived(ITrackingState trackingState)
        {
            this.TrackingStateReceived.Publish(trackingState);
        }

        /// <summary>
        /// Re-publish the position solution event
        /// </summary>
        /// <param name="positionSolution">
        /// The most recent position solution
        /// </param>
        private void OnPublisherPositionSolutionReceived(IPositionSolution positionSolution)
        {
            this.PositionSolutionReceived.Publish(positionSolution);
        }

        /// <summary>
        /// Re-publish the RTC status event
        /// </summary>
        /// <param name="rtcStatus">
        /// The most recent RTC status
        /// </param>
        private void OnPublisherRTCStatusReceived(IRTCStatus rtcStatus)
        {
            this.RTCStatusReceived.Publish(rtcStatus);
        }

        /// <summary>
        /// Re-publish the Internet status event
        /// </summary>
        /// <param name="internetStatus">
        /// The most recent Internet status
        /// </param>
        private void OnPublisherInternetStatusReceived(IRTCStatusInternet internetStatus)
        {
            this.InternetStatusReceived.Publish(internetStatus);
        }

        /// <summary>
        /// Re-publish the OmniSTAR status event
        /// </summary>
        /// <param name="omnistarStatus">
        /// The most recent OmniSTAR status
        /// </param>
        private void OnPublisherOmniSTARStatusReceived(IRTCStatusOmniSTAR omnistarStatus)
        {
            this.OmniSTARStatusReceived.Publish(omnistarStatus);
        }

        /// <summary>
        /// Re-publish the SBAS status event
        /// </summary>
        /// <param name="sbasStatus">
        /// The most recent SBAS status
        /// </param>
        private void OnPublisherSBASStatusReceived(IRTCStatusSBAS sbasStatus)
        {
            this.SBASStatusReceived.Publish(sbasStatus);
        }

        /// <summary>
        /// Re-publish the ITRF epoch status event
        /// </summary>
        /// <param name="itrfEpochStatus">
        /// The most recent ITRF status
        /// </param>
        private void OnPublisherITRFEpochStatusReceived(IRTCStatusITRFEpoch itrfEpochStatus)
        {
            this.ITRFEpochStatusReceived.Publish(itrfEpochStatus);
        }

        /// <summary>
        /// Re-publish the RTX subscription status event
        /// </summary>
        /// <param name="rtxSubscriptionStatus">
        /// The most recent RTX subscription status
        /// </param>
        private void OnPublisherRTXSubscriptionStatusReceived(ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> rtxSubscriptionStatus)
        {
            this.RTXSubscriptionStatusReceived.Publish(rtxSubscriptionStatus);
        }

        /// <summary>
        /// Re-publish the position filtering changed event
        /// </summary>
        /// <param name="filteringType">
        /// The filtering type
        /// </param>
        private void OnPublisherPositionFilteringChanged(PositionFilteringType filteringType)
        {
            this.PositionFilteringChanged.Publish(filteringType);
        }

        #region IGNSSEngineAdapterFilter Event Handlers
        /// <summary>
        /// Callback - connected to a GNSSEngine instance
        /// </summary>
        /// <param name="info">Connected receiver information</param>
        /// <param name="capabilities">Connected receiver capabilities</param>
        private void OnConnected(IReceiverInfo info, IReceiverCapabilities capabilities)
        {
            // Each engine event goes to exactly one place: the filter when one is installed,
            // otherwise the publisher. The filter then decides whether and what to publish, so
            // nothing reaches subscribers unless it calls the publisher.
            if (_filter != null)
            {
                _filter.OnConnected(info, capabilities);
            }
            else
            {
                // Without a filter the engine's values are passed to the publisher unchanged.
                _publisher.PublishConnected(info, capabilities);
            }
        }

        /// <summary>
        /// Callback - connect failed in a GNSSEngine instance
        /// </summary>
        /// <param name="reason">Connect failure reason.</param>
        private void OnConnectFailed(ConnectFailedReason reason)
        {
            if (_filter != null)
            {
                _filter.OnConnectFailed(reason);
            }
            else
            {
                _publisher.PublishConnectFailed(reason);
            }
        }

        /// <summary>
        /// Callback - Disconnect from the GNSS device
        /// </summary>
        /// <param name="reason">Reason for disconnection</param>
        private void OnDisconnected(DisconnectedReason reason)
        {
            if (_filter != null)
            {
                _filter.OnDisconnected(reason);
            }
            else
            {
                _publisher.PublishDisconnected(reason);
            }
        }

        /// <summary>
        /// Callback - Received the hardware status
        /// </summary>
        /// <param name="hardwareStatus">Content of the hardware status message</param>
        private void OnHardwareStatusReceived(IHardwareStatus hardwareStatus)
        {
            if (_filter != null)
            {
                _filter.OnHardwareStatusReceived(hardwareStatus);
            }
            else
            {
                _publisher.PublishHardwareStatus(hardwareStatus);
            }
        }

        /// <summary>
        /// Callback - Received the week and millisecond time
        /// </summary>
        /// <param name="weekTime">Content of the week-time message</param>
        private void OnWeekTimeReceived(IWeekTime weekTime)
        {
            if (_filter != null)
            {
                _filter.OnWeekTimeReceived(weekTime);
            }
            else
            {
                _publisher.PublishWeekTime(weekTime);
            }
        }

        /// <summary>
        /// Callback - Received a tracking state message from the connected receiver
        /// </summary>
        /// <param name="trackingState">Content of the tracking state message</param>
        private void OnTrackingStateReceived(ITrackingState trackingState)
        {
            if (_filter != null)
            {
                _filter.OnTrackingStateReceived(trackingState);
            }
            else
            {
                _publisher.PublishTrackingState(trackingState);
            }
        }

        /// <summary>
        /// Callback - Received a position solution message from the connected receiver
        /// </summary>
        /// <param name="positionSolution">Content of the position solution message</param>
        private void OnPositionSolutionReceived(IPositionSolution positionSolution)
        {
            if (_filter != null)
            {
                _filter.OnPositionSolutionReceived(positionSolution);
            }
            else
            {
                _publisher.PublishPositionSolution(positionSolution);
            }
        }

        /// <summary>
        /// Callback - Received an RTC status message from the connected receiver
        /// </summary>
        /// <param name="rtcStatus">Content of the RTC status message</param>
        private void OnRTCStatusReceived(IRTCStatus rtcStatus)
        {
            if (_filter != null)
            {
                _filter.OnRTCStatusReceived(rtcStatus);
            }
            else
            {
                _publisher.PublishRTCStatus(rtcStatus);
            }
        }

        /// <summary>
        /// Callback - Received an internet status message from the connected receiver
        /// </summary>
        /// <param name="internetStatus">Content of the internet status message</param>
        private void OnInternetStatusReceived(IRTCStatusInternet internetStatus)
        {
            if (_filter != null)
            {
                _filter.OnInternetStatusReceived(internetStatus);
            }
            else
            {
                _publisher.PublishInternetStatus(internetStatus);
            }
        }

        /// <summary>
        /// Callback - Received an OmniSTAR status message from the connected receiver
        /// </summary>
        /// <param name="omnistarStatus">Content of the OmniSTAR status message</param>
        private void OnOmniSTARStatusReceived(IRTCStatusOmniSTAR omnistarStatus)
        {
            if (_filter != null)
            {
                _filter.OnOmniSTARStatusReceived(omnistarStatus);
            }
            else
            {
                _publisher.PublishOmniSTARStatus(omnistarStatus);
            }
        }

        /// <summary>
        /// Callback - Received an SBAS status message from the connected receiver
        /// </summary>
        /// <param name="sbasStatus">Content of the SBAS status message</param>
        private void OnSBASStatusReceived(IRTCStatusSBAS sbasStatus)
        {
            if (_filter != null)
            {
                _filter.OnSBASStatusReceived(sbasStatus);
            }
            else
            {
                _publisher.PublishSBASStatus(sbasStatus);
            }
        }

        /// <summary>
        /// Callback - Received an ITRF Epoch status message from the connected receiver
        /// </summary>
        /// <param name="itrfEpochStatus">Content of the ITRF Epoch status message</param>
        private void OnITRFEpochStatusReceived(IRTCStatusITRFEpoch itrfEpochStatus)
        {
            if (_filter != null)
            {
                _filter.OnITRFEpochStatusReceived(itrfEpochStatus);
            }
            else
            {
                _publisher.PublishITRFEpochStatus(itrfEpochStatus);
            }
        }

        /// <summary>
        /// Callback - Received a RTX Subscription status message from the connected receiver
        /// </summary>
        /// <param name="rtxSubscriptionStatus">Content of the RTX Subscription status message</param>
        private void OnRTXSubscriptionStatusReceived(ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> rtxSubscriptionStatus)
        {
            if (_filter != null)
            {
                _filter.OnRTXSubscriptionStatusReceived(rtxSubscriptionStatus);
            }
            else
            {
                _publisher.PublishRTXSubscriptionStatus(rtxSubscriptionStatus);
            }
        }
        #endregion
    }
}
