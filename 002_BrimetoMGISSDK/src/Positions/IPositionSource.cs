using System;

namespace Brimeto.MGISSDK.Positions {
    #region Events

    /// <summary>
    /// Represents the callback method for handling the event when a new position was reported.
    /// </summary>
    /// <param name="position">The reported position.</param>
    public delegate void NewPositionEventHandler(GnssPosition position);

    /// <summary>
    /// Represents the callback method for handling when the receiver reports data
    /// changes the indication whether receiving positions or not.
    /// </summary>
    /// <param name="receivingPositions">Value indicating whether positions are being received.</param>
    public delegate void ReceivingPositionsChangedEventHandler(bool receivingPositions);

    /// <summary>
    /// Represents the callback method for handling when the antenna is connected or disconnected
    /// </summary>
    /// <param name="antennaConnected">Value indicating if the antenna is connected.</param>
    public delegate void AntennaConnectionChangedEventHandler(bool antennaConnected);

    /// <summary>
    /// Represents the callback method for handling a change of the connection state.
    /// </summary>
    public delegate void ConnectionStateChangedEventHandler(ConnectionState connectionState);

    /// <summary>
    /// Represents the callback method for handling a new heading in radians.
    /// </summary>
    public delegate void NewHeadingEventHandler(double heading);

    /// <summary>
    /// Represents the callback method for handling a change of the receiver's hardware state.
    /// </summary>
    public delegate void HardwareStateChangedEventHandler(HardwareState hardwareState);

    /// <summary>
    /// Represents the callback method for handling a change of the solution state.
    /// </summary>
    public delegate void SolutionStateChangedEventHandler(SolutionState solutionState);
    #endregion

    /// <summary>
    /// Provides common interface for obtaining GNSS positions.
    /// </summary>
    public interface IPositionSource : IDisposable
    {
        #region Events

        /// <summary>
        /// Event called when a new position is available.
        /// </summary>
        event NewPositionEventHandler NewPosition;

        /// <summary>
        /// Event called when the state of whether new positions are being received changes.
        /// </summary>
        event ReceivingPositionsChangedEventHandler ReceivingPositionsChanged;

        /// <summary>
        /// Event called when the antenna is connected or disconnected
        /// </summary>
        event AntennaConnectionChangedEventHandler AntennaConnectionChanged;

        /// <summary>
        /// Event called when the connection state changes.
        /// </summary>
        event ConnectionStateChangedEventHandler ConnectionStateChanged;

        /// <summary>
        /// Event called when a new heading is available.
        /// </summary>
        event NewHeadingEventHandler NewHeading;

        /// <summary>
        /// Event called when the receiver's hardware state changes.
        /// </summary>
        event HardwareStateChangedEventHandler HardwareStateChanged;

        /// <summary>
        /// Event called when the solution state changes.
        /// </summary>
        event SolutionStateChangedEventHandler SolutionStateChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Causes the position source to connect to its source.
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnects from the source of the positions.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Starts logging the positions from a position source to the specified
        /// log file.
        /// </summary>
        /// <param name="fileName">the full path of the log file to which position info will be logged</param>
        /// <returns>the result of logging the positions</returns>
        bool StartLogging(string fileName);

        /// <summary>
        /// Stops the position logging
        /// </summary>
        void StopLogging();

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the receiver is currently connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets a value indicating whether the receiver can provide GPS positions based on the current
        /// state of the receiver.
        /// </summary>
        bool CanProvideGnssPositions { get; }

        /// <summary>
        /// Gets a value indicating whether receiving valid positions or not.
        /// </summary>
        bool ReceivingPositions { get; }

        /// <summary>
        /// Gets the most recent position obtained from the source.
        /// </summary>
        GnssPosition MostRecentPosition { get; }

        /// <summary>
        /// Gets or sets the height of the antenna above the ground.
        /// </summary>
        double AntennaHeight { get; set; }

        /// <summary>
        /// Gets or sets the 4-character code indicating the type of antenna used by the receiver.
        /// </summary>
        string AntennaTypeCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the measurement method code.
        /// </summary>
        string MeasurementMethodCode { get; set; }

        /// <summary>
        /// Gets a value indicating whether the position source is logging positions.
        /// </summary>
        bool IsLogging { get; }

        /// <summary>
        /// Gets a value indicating whether the receiver is a SiRF receiver.
        /// </summary>
        bool IsReceiverSiRF { get; }

        /// <summary>
        /// Gets the current connection state.
        /// </summary>
        ConnectionState ConnectionState { get; }

        /// <summary>
        /// Gets the last reported hardware state.
        /// </summary>
        HardwareState HardwareState { get; }

        /// <summary>
        /// Gets the last reported solution state.
        /// </summary>
        SolutionState SolutionState { get; }

        /// <summary>
        /// Gets the antenna settings applied to positions, or null when there are none.
        /// </summary>
        Brimeto.MGISSDK.Utilities.AntennaSettings AntennaSettings { get; }

        /// <summary>
        /// Gets the name of the connected receiver.
        /// </summary>
        string ReceiverIdentification { get; }

        bool SupportsRealTimeCorrections { get; }
        bool SupportsSatelliteCount { get; }
        bool SupportsDops { get; }
        bool SupportsBatteryLevel { get; }
        #endregion
    }
}
