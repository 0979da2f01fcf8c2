/*
 * Holds the state that position sources share and turns receiver reports into events. A derived
 * source implements Connect and Disconnect and calls the protected On* methods. Each On* method
 * that raises an event first stores the reported value in its property, so handlers that read the
 * source see it. Leaving Connected clears ReceivingPositions through OnDisconnected. Positions can
 * also be appended to a text log, which StopLogging or Dispose closes.
 */
using System;
using System.Globalization;
using System.IO;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// Common state and events of a position source. A derived source reports what its receiver
    /// tells it through the protected On* methods.
    /// </summary>
    public abstract class PositionSourceBase : IPositionSource
    {
        /// <summary>
        /// The open log file, or null when not logging; IsLogging tests for its presence.
        /// </summary>
        private StreamWriter _logWriter;

        protected PositionSourceBase()
        {
            // A new source starts Disconnected, with empty hardware and solution state and a NaN
            // heading.
            ConnectionState = ConnectionState.Disconnected;
            HardwareState = new HardwareState();
            SolutionState = new SolutionState();
            MostRecentHeading = double.NaN;
        }

        #region Events

        public event NewPositionEventHandler NewPosition;
        public event ReceivingPositionsChangedEventHandler ReceivingPositionsChanged;
        public event AntennaConnectionChangedEventHandler AntennaConnectionChanged;
        public event ConnectionStateChangedEventHandler ConnectionStateChanged;
        public event NewHeadingEventHandler NewHeading;
        public event HardwareStateChangedEventHandler HardwareStateChanged;
        public event SolutionStateChangedEventHandler SolutionStateChanged;

        #endregion

        #region Properties

        public ConnectionState ConnectionState { get; private set; }
        public HardwareState HardwareState { get; private set; }
        public SolutionState SolutionState { get; private set; }
        public AntennaSettings AntennaSettings { get; protected set; }

        /// <summary>
        /// Only Connected counts; Connecting, Synchronizing and every other state report false.
        /// </summary>
        public bool IsConnected { get { return ConnectionState == ConnectionState.Connected; } }
        /// <summary>
        /// By default, any connected source is taken to provide GNSS positions; derived sources may
        /// override this.
        /// </summary>
        public virtual bool CanProvideGnssPositions { get { return IsConnected; } }
        public bool ReceivingPositions { get; private set; }
        public GnssPosition MostRecentPosition { get; private set; }

        /// <summary>
        /// Gets the last reported heading in radians, of a heading event or a position; NaN before
        /// the first one.
        /// </summary>
        public double MostRecentHeading { get; private set; }

        public bool IsLogging { get { return _logWriter != null; } }

        public virtual string ReceiverIdentification { get { return null; } }
        public virtual bool IsReceiverSiRF { get { return false; } }
        public virtual bool SupportsRealTimeCorrections { get { return false; } }
        public virtual bool SupportsSatelliteCount { get { return false; } }
        public virtual bool SupportsDops { get { return false; } }
        public virtual bool SupportsBatteryLevel { get { return false; } }

        /// <summary>
        /// Gets or sets the measured antenna height of the antenna settings (0 without settings).
        /// </summary>
        public double AntennaHeight
        {
            // Falls back to 0 when there are no settings or the height is unset. Without settings
            // the setter does nothing, so a value set before AntennaSettings is assigned is lost.
            get { return AntennaSettings != null && AntennaSettings.AntennaHeight.HasValue ? AntennaSettings.AntennaHeight.Value : 0; }
            set { if (AntennaSettings != null) AntennaSettings.AntennaHeight = value; }
        }

        /// <summary>
        /// Like AntennaHeight, this reads null and ignores sets while AntennaSettings is null; the
        /// same holds for MeasurementMethodCode.
        /// </summary>
        public string AntennaTypeCode
        {
            get { return AntennaSettings != null ? AntennaSettings.AntennaType : null; }
            set { if (AntennaSettings != null) AntennaSettings.AntennaType = value; }
        }

        public string MeasurementMethodCode
        {
            get { return AntennaSettings != null ? AntennaSettings.MeasurementMethod : null; }
            set { if (AntennaSettings != null) AntennaSettings.MeasurementMethod = value; }
        }

        #endregion

        #region Methods

        public abstract void Connect();
        public abstract void Disconnect();

        /// <summary>
        /// Writes every following position as a line of the given file (time, latitude and
        /// longitude in degrees, altitude, horizontal accuracy).
        /// </summary>
        public virtual bool StartLogging(string fileName)
        {
            // Closes any current log first, so a second StartLogging switches files.
            StopLogging();
            try
            {
                // Append mode keeps the lines already in the file.
                _logWriter = new StreamWriter(fileName, true);
                return true;
            }
            catch (Exception ex)
            {
                // A file that cannot be opened is logged and reported by the false return instead
                // of thrown; IsLogging is then false.
                Log.Instance.Error("Could not start position logging to " + fileName, ex);
                return false;
            }
        }

        public virtual void StopLogging()
        {
            if (_logWriter != null)
            {
                _logWriter.Dispose();
                _logWriter = null;
            }
        }

        public virtual void Dispose()
        {
            // The base Dispose only closes the log and does not disconnect.
            StopLogging();
        }

        #endregion

        #region Reporting

        protected virtual void OnNewPosition(GnssPosition position)
        {
            // Stored before logging and the event, so handlers see this position as
            // MostRecentPosition.
            MostRecentPosition = position;
            // A position without a heading keeps the previous heading instead of clearing it to
            // NaN.
            if (!double.IsNaN(position.Heading))
                MostRecentHeading = position.Heading;
            if (_logWriter != null)
            {
                // The invariant culture keeps a dot as the decimal separator and the comma as the
                // field separator under any UI culture. Angles are written with nine decimals
                // after MathHelper.RadiansToDegrees, altitude and accuracy with three, and
                // unreported values as NaN.
                _logWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0},{1:F9},{2:F9},{3:F3},{4:F3}",
                    position.GPSTime, position.Latitude * MathHelper.RadiansToDegrees, position.Longitude * MathHelper.RadiansToDegrees,
                    position.Altitude, position.HorizontalAccuracy));
                // Flushing after each line keeps the file complete up to the last position if the
                // process stops.
                _logWriter.Flush();
            }
            // The delegate is copied to a local so that a handler unsubscribing between the check
            // and the call cannot cause a null call.
            NewPositionEventHandler handler = NewPosition;
            if (handler != null)
                handler(position);
        }

        protected virtual void OnReceivingPositionsChanged(bool receivingPositions)
        {
            ReceivingPositions = receivingPositions;
            ReceivingPositionsChangedEventHandler handler = ReceivingPositionsChanged;
            if (handler != null)
                handler(receivingPositions);
        }

        /// <summary>
        /// Records the new state and raises ConnectionStateChanged; entering Connected then calls
        /// OnConnected, leaving it calls OnDisconnected.
        /// </summary>
        protected virtual void OnConnectionStateChanged(ConnectionState connectionState)
        {
            // Read before the state changes so the transition can be detected: Connected to
            // ConnectionLost calls OnDisconnected, while Connecting to Synchronizing calls neither
            // hook.
            bool wasConnected = IsConnected;
            ConnectionState = connectionState;
            ConnectionStateChangedEventHandler handler = ConnectionStateChanged;
            if (handler != null)
                handler(connectionState);

            // The hooks run after the event handlers have seen the new state.
            if (!wasConnected && IsConnected)
                OnConnected();
            else if (wasConnected && !IsConnected)
                OnDisconnected();
        }

        /// <summary>
        /// Empty hook that derived sources can override to act on entering Connected.
        /// </summary>
        protected virtual void OnConnected()
        {
        }

        /// <summary>
        /// Positions stop with the connection.
        /// </summary>
        protected virtual void OnDisconnected()
        {
            // Raises ReceivingPositionsChanged(false) only if positions were flowing, so a
            // disconnect while not receiving raises no extra event.
            if (ReceivingPositions)
                OnReceivingPositionsChanged(false);
        }

        protected virtual void OnNewHeading(double heading)
        {
            // Overwrites any heading taken from an earlier position; the latest report of either
            // kind wins.
            MostRecentHeading = heading;
            NewHeadingEventHandler handler = NewHeading;
            if (handler != null)
                handler(heading);
        }

        protected virtual void OnHardwareStateChanged(HardwareState hardwareState)
        {
            // The source holds the caller's object itself, so later changes the caller makes to it
            // show through HardwareState.
            HardwareState = hardwareState;
            HardwareStateChangedEventHandler handler = HardwareStateChanged;
            if (handler != null)
                handler(hardwareState);
        }

        protected virtual void OnSolutionStateChanged(SolutionState solutionState)
        {
            SolutionState = solutionState;
            SolutionStateChangedEventHandler handler = SolutionStateChanged;
            if (handler != null)
                handler(solutionState);
        }

        #endregion
    }
}
