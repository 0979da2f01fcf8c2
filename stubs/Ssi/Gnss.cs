// Stand-in for the receiver driver framework's GNSS interfaces (Brimeto.Ssi.Interfaces.Gnss and
// below): positioning, observations, RTK survey, satellites, subscriptions.
using System;
using System.Collections.Generic;
using Brimeto.Ssi.Connection;
using Brimeto.Ssi.Interfaces.Gnss.Positioning;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;

namespace Brimeto.Ssi.Interfaces.Gnss
{
    public enum SolutionType
    {
        /// <summary>
        /// The enums, interfaces and coordinate, event-argument and settings classes here cover
        /// positioning, satellites, RTK survey, subscriptions, option codes and power, but produce
        /// no data. The classes only keep what they are given. PositioningSettings.Parameters hands
        /// out the very list that Add appends to, so changes through either are seen by both.
        /// </summary>
        Autonomous,
        SBAS,
        DGPS,
        RTKFloat,
        RTKFixed,
        RTX,
        RTXFast
    }

    public enum HDSolutionType
    {
        Autonomous,
        Sbas,
        Dgps,
        FloatRtk,
        Rtx,
        RtxFast
    }

    /// <summary>
    /// A WGS 84 position in degrees and metres.
    /// </summary>
    public class Coordinates
    {
        public Coordinates(double longitude, double latitude, double height)
        {
            Longitude = longitude;
            Latitude = latitude;
            Height = height;
        }

        public double Longitude { get; private set; }
        public double Latitude { get; private set; }
        public double Height { get; private set; }
    }

    public interface ISsiPositioning
    {
        event EventHandler<PositioningObservationEventArgs> NewPositioningObservations;
        bool IsSupported(PositioningParameterType type);
        IPositioningParameter CreatePositioningParameter(PositioningParameterType type);
        void StartPositioning(PositioningSettings settings);
    }
}

namespace Brimeto.Ssi.Interfaces.Gnss.Positioning
{
    public interface ICoordinateObservation : IObservation
    {
        Coordinates Coordinates { get; }
    }

    public interface ICorrectionAgeObservation : IObservation
    {
        TimeSpan Age { get; }
    }

    public interface IDilutionOfPrecisionObservation : IObservation
    {
        double HDOP { get; }
        double PDOP { get; }
    }

    public interface IEpochObservation : IObservation
    {
    }

    public interface IGpsTimeObservation : IObservation
    {
        /// <summary>
        /// The epoch's time, UTC.
        /// </summary>
        DateTime GpsTime { get; }
    }

    public interface IHDSolutionTypeObservation : IObservation
    {
        HDSolutionType HDSolutionType { get; }
    }

    public interface ISolutionTypeObservation : IObservation
    {
        SolutionType SolutionType { get; }
    }

    public interface IPrecisionObservation : IObservation
    {
        double HorizontalPrecision { get; }
        double VerticalPrecision { get; }
    }

    public interface IVelocityObservation : IObservation
    {
        /// <summary>
        /// Course over ground, degrees.
        /// </summary>
        double Heading { get; }

        /// <summary>
        /// Horizontal speed, m/s.
        /// </summary>
        double Horizontal { get; }
    }

    public enum PositioningParameterType
    {
        MotionState,
        Rate
    }

    public enum MotionState
    {
        Logging
    }

    public enum PositionRate
    {
        _1HZ
    }

    public interface IPositioningParameter
    {
    }

    public interface IPositioningParameterMotionState : IPositioningParameter
    {
        MotionState State { get; set; }
    }

    public interface IPositioningParameterRate : IPositioningParameter
    {
        PositionRate Rate { get; set; }
    }

    public class PositioningSettings
    {
        private readonly List<IPositioningParameter> _parameters = new List<IPositioningParameter>();

        public IList<IPositioningParameter> Parameters
        {
            get { return _parameters; }
        }

        public void Add(IPositioningParameter parameter)
        {
            _parameters.Add(parameter);
        }
    }

    public class PositioningObservationEventArgs : EventArgs
    {
        private readonly IObservationContainer _observations;

        public PositioningObservationEventArgs(IObservationContainer observations)
        {
            _observations = observations;
        }

        public IObservationContainer GetObservations()
        {
            return _observations;
        }
    }
}

namespace Brimeto.Ssi.Interfaces.Gnss.Satellites
{
    public enum SatelliteType
    {
        Gps,
        Sbas
    }

    public interface ISatellite
    {
        int Number { get; }
        SatelliteType SatelliteType { get; }

        /// <summary>
        /// Signal to noise on the first frequency, dBHz.
        /// </summary>
        double SNR1 { get; }
    }

    public interface ISatelliteContainer
    {
        IEnumerable<ISatellite> Satellites { get; }
    }

    public interface ISatellitesObservation : IObservation
    {
        int NumberOfSatellites { get; }
    }

    public class SatelliteUpdateEventArgs : EventArgs
    {
        public SatelliteUpdateEventArgs(ISatelliteContainer satelliteContainer)
        {
            SatelliteContainer = satelliteContainer;
        }

        public ISatelliteContainer SatelliteContainer { get; private set; }
    }

    public interface ISsiSatellites
    {
        event EventHandler<SatelliteUpdateEventArgs> SatellitesUpdate;
        void StartSatelliteStreaming();
    }
}

namespace Brimeto.Ssi.Interfaces.Gnss.Rtk
{
    public enum LinkParameterType
    {
        ControllerInternet,
        RtcmPortSettings,
        RtxLink,
        Satellite,
        TherionCellModem
    }

    public enum CorrectionDataSourceType
    {
        Crd,
        RTX,
        Therion
    }

    public enum RtkFeatureType
    {
        ZeroBaseline
    }

    public enum SurveyState
    {
        NotStarted,
        Idle,
        InSurvey
    }

    public interface ILinkParameter
    {
    }

    /// <summary>
    /// The internet link the app opens for the receiver's corrections.
    /// </summary>
    public interface ILinkParameterControllerInternetSettings : ILinkParameter
    {
        ITCPCommunicator Communicator { get; set; }
    }

    public interface ICorrectionDataSource
    {
    }

    public interface ICorrectionDataSourceNTRIPSettings : ICorrectionDataSource
    {
        string ServerAddress { get; set; }
        int ServerPort { get; set; }
        string MountPoint { get; set; }
        string User { get; set; }
        string Password { get; set; }
    }

    public interface ITectonicPlateInfo
    {
        string TectonicPlate { get; }
    }

    public interface ICorrectionDataSourceRtxSettings : ICorrectionDataSource
    {
        string TectonicPlate { get; set; }

        /// <summary>
        /// The plates at the position, nearest first.
        /// </summary>
        IEnumerable<ITectonicPlateInfo> GetTectonicPlates(Coordinates position);
    }

    public interface IRtkFeature
    {
    }

    public class SurveySettings
    {
        public SurveySettings(ILinkParameter linkParameter, ICorrectionDataSource correctionDataSource, IList<IRtkFeature> features)
        {
            LinkParameter = linkParameter;
            CorrectionDataSource = correctionDataSource;
            Features = features;
        }

        public ILinkParameter LinkParameter { get; private set; }
        public ICorrectionDataSource CorrectionDataSource { get; private set; }
        public IList<IRtkFeature> Features { get; private set; }
    }

    public interface ISsiRtkSurvey
    {
        SurveyState SurveyState { get; }
        IList<LinkParameterType> ListSupportedLinkParameterTypes();
        IList<CorrectionDataSourceType> ListSupportedCorrectionDataSourceTypes(LinkParameterType linkParameterType);
        IList<RtkFeatureType> ListSupportedRtkFeatureTypes(CorrectionDataSourceType correctionDataSourceType);
        bool IsSupported(CorrectionDataSourceType correctionDataSourceType, RtkFeatureType featureType);
        ILinkParameter CreateLinkParameter(LinkParameterType type);
        ICorrectionDataSource CreateCorrectionDataSource(CorrectionDataSourceType type);
        IRtkFeature CreateRtkFeature(RtkFeatureType type);
        IAsyncResult BeginStartSurvey(SurveySettings settings, AsyncCallback callback);
        void EndStartSurvey(IAsyncResult result);
        void EndSurvey();
    }
}

namespace Brimeto.Ssi.Interfaces.Gnss.Subscriptions
{
    public enum SubscriptionTypeGnss
    {
        RTX,
        RTXFast,
        RangePointRTX,
        ViewPointRTX,
        xFill
    }

    public interface ISubscription
    {
        DateTime? Start { get; }
        DateTime? End { get; }
    }

    public interface ISsiSubscriptions
    {
        bool HasSubscription(SubscriptionTypeGnss type);
        T GetSubscription<T>(SubscriptionTypeGnss type) where T : ISubscription;
    }
}

namespace Brimeto.Ssi.Interfaces.Subscriptions
{
    public interface ISsiOptionCode
    {
        IAsyncResult BeginInstallOptionCode(string code, AsyncCallback callback);
    }
}

namespace Brimeto.Ssi.Interfaces.Power
{
    public enum BatteryState
    {
        Normal,
        Low,
        Critical
    }

    public enum BatteryChargingState
    {
        Unsupported,
        NotCharging,
        Charging
    }

    public interface IPowerSource
    {
    }

    public interface IBattery : IPowerSource
    {
        int Level { get; }
        BatteryState State { get; }
        BatteryChargingState ChargingState { get; }
    }

    public interface IExternalPower : IPowerSource
    {
    }

    public interface ISsiPower
    {
        IPowerSource CurrentPowerSource { get; }
    }
}
