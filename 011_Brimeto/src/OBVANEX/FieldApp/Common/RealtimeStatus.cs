using System;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Data.RealTime;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Class that performs datum shifts on real-time corrected positions.
    /// </summary>
    public class RealtimeCoordinateTransformer : IDisposable
    {
        #region DATA MEMBERS
        private readonly DataManager _dataManager;
        private string _correctionDatum;
        private Brimeto.MGISSDK.CoordinateSystems.CoordinateSystem _coordinateSystem;
        private bool _coordinateTransformErrorLogged;
        #endregion

        #region CONSTRUCTORS
        public RealtimeCoordinateTransformer(DataManager dataManager)
        {
            _dataManager = dataManager;
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            if (_coordinateSystem != null)
            {
                _coordinateSystem.Dispose();
                _coordinateSystem = null;
            }
        }
        #endregion

        #region PUBLIC PROPERTIES
        /// <summary>
        /// The name of one of the IGPS.NET supported coordinate systems that describes the datum of
        /// real-time corrections coming from the source that has been selected.  The will be a coordinate system registered
        /// with the CoordinateSystemHandler that is constructed from the TerraFlex data.  This is dynamic as supported realtime
        /// sources can come and go.  This will be set to <c>null</c> if the correction source does not support datum shifting
        /// (Serial corrections source) or if IGPS.NET does not have the support locally (not all IGPS.NET platforms support
        /// User Defined Datums).
        /// </summary>
        public string CorrectionDatum
        {
            get { return _correctionDatum; }
            set
            {
                // Reloading happens only when the name changes, so setting the same name again
                // keeps the current system and the logging flag.
                if (_correctionDatum != value)
                {
                    _correctionDatum = value;
                    // The error flag is reset so the first transform failure is logged again for
                    // the new datum.
                    _coordinateTransformErrorLogged = false;

                    if (_coordinateSystem != null)
                    {
                        // The old coordinate system is disposed before it is replaced, so it is
                        // never left undisposed.
                        _coordinateSystem.Dispose();
                        _coordinateSystem = null;
                    }

                    if (!string.IsNullOrEmpty(_correctionDatum))
                    {
                        try
                        {
                            _coordinateSystem = _dataManager.CoordinateSystemHandler.LoadCoordinateSystem(_correctionDatum);
                        }
                        catch (Exception)
                        {
                            // because this can throw an exception if the datum is unsupported
                        }

                        // Both a load that threw and an invalid system end with a null coordinate
                        // system, which turns datum shifts into no-ops.
                        if (_coordinateSystem == null || !_coordinateSystem.IsValid)
                        {
                            Log.Instance.ErrorFormat("Correction datum is unsupported, {0}", _correctionDatum);
                            _coordinateSystem = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="Brimeto.MGISSDK.CoordinateSystems.CoordinateSystem"/> object corresponding to
        /// <see cref="CorrectionDatum"/>.
        /// </summary>
        public Brimeto.MGISSDK.CoordinateSystems.CoordinateSystem CoordinateSystem
        {
            get { return _coordinateSystem; }
        }
        #endregion

        #region DATUM SHIFT
        /// <summary>
        /// Shifts a corrected position from an Internet or Serial Port source from the correction datum to WGS-84,
        /// when a coordinate system for <see cref="CorrectionDatum"/> is available.
        /// </summary>
        /// <param name="pos">The position to shift (updated in place).</param>
        /// <param name="realtimeSourceType">The real-time source the position was corrected with.</param>
        public void ApplyRealtimeDatumShiftIfNecessary(GnssPosition pos, RealtimeSourceType realtimeSourceType)
        {
            // Only corrected positions from Internet or serial sources are shifted; positions from
            // any other source are returned unchanged.
            if (!pos.IsCorrected)
                return;

            if (realtimeSourceType != RealtimeSourceType.Internet && realtimeSourceType != RealtimeSourceType.SerialPort)
                return;

            if (_coordinateSystem == null)
                return;

            // Coordinate order is X=longitude, Y=latitude, Z=altitude, matching how the result is
            // written back.
            Coordinate correctedCoordinate = new Coordinate(pos.Longitude, pos.Latitude, pos.Altitude);
            try
            {
                // The fields are assigned only after the transform succeeds, so a failure leaves
                // the position untouched.
                Coordinate wgs84Coordinate = _coordinateSystem.TransformToWgs84(correctedCoordinate);
                pos.Longitude = wgs84Coordinate.X;
                pos.Latitude = wgs84Coordinate.Y;
                pos.Altitude = wgs84Coordinate.Z;
            }
            catch (Exception ex)
            {
                // only log the first failure for the current datum
                if (!_coordinateTransformErrorLogged)
                {
                    Log.Instance.Error(string.Format("TransformToWgs84() failed for datum: {0}", _correctionDatum), ex);
                    _coordinateTransformErrorLogged = true;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// This class describes the current sources that TerraFlex is configured to
    /// use for the primary and secondary source.  
    /// If no sources are configured the source will be <see cref="RealtimeSourceType.None"/>.
    /// </summary>
    public class ConfiguredRealtimeSources
    {
        #region PROPERTIES
        /// <summary>
        /// First realtime source.
        /// </summary>
        public RealtimeSourceType Source1 { get; set; }

        /// <summary>
        /// Second realtime source.  This is <see cref="RealtimeSourceType.None"/> if a secondary source
        /// is not configured.
        /// </summary>
        public RealtimeSourceType Source2 { get; set; }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Convert RTC source to TerraFlex real-time source type.
        /// </summary>
        /// <param name="rtcSourceType">Real-time controller source.</param>
        /// <returns>Corresponding TerraFlex type.</returns>
        public static RealtimeSourceType ConvertRtcRealtimeSourceType(RtcRealtimeSourceType rtcSourceType)
        {
            // Source types not listed in the switch map to None.
            RealtimeSourceType realtimeSourceType = RealtimeSourceType.None;

            switch (rtcSourceType)
            {
                case RtcRealtimeSourceType.None:
                    realtimeSourceType = RealtimeSourceType.None;
                    break;
                case RtcRealtimeSourceType.Networked:
                    realtimeSourceType = RealtimeSourceType.Internet;
                    break;
                case RtcRealtimeSourceType.SerialPort:
                    realtimeSourceType = RealtimeSourceType.SerialPort;
                    break;
                case RtcRealtimeSourceType.RtxInternet:
                    realtimeSourceType = RealtimeSourceType.RtxInternet;
                    break;
                case RtcRealtimeSourceType.OmniStar:
                    realtimeSourceType = RealtimeSourceType.OmniStar;
                    break;
                case RtcRealtimeSourceType.Sbas:
                    realtimeSourceType = RealtimeSourceType.Sbas;
                    break;
                case RtcRealtimeSourceType.RtxSatellite:
                    realtimeSourceType = RealtimeSourceType.RtxSatellite;
                    break;
            }

            return realtimeSourceType;
        }
        #endregion
    }

    /// <summary>
    /// This class returns the status of the currently active Real-time source.
    /// </summary>
    public class RealtimeStatus
    {
        #region PROPERTIES
        /// <summary>
        /// The type of the active Real-time source (internal GPS/Serial port/Network internet/RTX Internet).
        /// </summary>
        public RealtimeSourceType Source { get; set; }

        /// <summary>
        /// The correction age.
        /// </summary>
        public int CorrectionAge { get; set; }

        /// <summary>
        /// The station id.
        /// </summary>
        public int StationID { get; set; }
        #endregion
    }

    /// <summary>
    /// This class returns the status of the connection (establishment of communication) being made with an external real-time source.  This currently 
    /// only applies to Serial Port and Internet external real-time sources.  For Serial Port sources, an attempt is made to tag the communication 
    /// stream for validity - this status indicates if the corrections have been tagged as valid as yet (meaning that proper communication with the 
    /// corrections source has been or is being established).
    /// </summary>
    public class RealtimeStatusExternal
    {
        #region PROPERTIES
        /// <summary>
        /// The number of bytes received from the external source Real-time source.
        /// </summary>
        public long BytesReceived { get; set; }

        /// <summary>
        /// If the external Real-time source is attempting to a remote correction source.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// How long the external Real-time source has been connected.  Returned value is in milliseconds.
        /// </summary>
        public long TimeConnected { get; set; }
        #endregion
    }

    /// <summary>
    /// This class returns the current status of a SBAS real-time source.
    /// </summary>
    public class RealtimeStatusSbas
    {
        #region PROPERTIES
        /// <summary>
        /// The SBAS satellite number.
        /// </summary>
        public int SatelliteNumber { get; set; }

        /// <summary>
        /// The SBAS link signal to noise ratio
        /// </summary>
        public double SNR { get; set; }
        #endregion
    }

    /// <summary>
    /// This class returns the current status of an OmniStar real-time source.
    /// </summary>
    public class RealtimeStatusOmniStar
    {
        #region PROPERTIES
        /// <summary>
        /// Indicates whether corrections are available.  Returns an OmniStarStatus enumeration member.
        /// </summary>
        public OmniStarStatus Status { get; set; }
        #endregion
    }

    /// <summary>
    /// This class returns the current status of an RTX real-time source.
    /// </summary>
    public class RealtimeStatusRtx
    {
        #region PROPERTIES
        /// <summary>
        /// The start date of the RTX subscription.
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// The end date of the RTX subscription.
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Enumeration type indicating the type of the active RTX subscription.  The values of this enumeration are described
        /// in the RtxSubscriptionType enumeration.
        /// </summary>
        public RtxSubscriptionType ActiveRTXSubscription { get; set; }
        #endregion
    }
}
