// Stand-in for the receiver driver framework's observation kinds (Brimeto.Ssi.ObservationType).
using Brimeto.Ssi.Interfaces.Gnss.Positioning;
using Brimeto.Ssi.Interfaces.Gnss.Satellites;

namespace Brimeto.Ssi
{
    public static class ObservationType
    {
        public static readonly ObservationType<ICoordinateObservation> Coordinate = new ObservationType<ICoordinateObservation>("Coordinate");
        public static readonly ObservationType<ICorrectionAgeObservation> CorrectionAge = new ObservationType<ICorrectionAgeObservation>("CorrectionAge");
        public static readonly ObservationType<IDilutionOfPrecisionObservation> DilutionOfPrecision = new ObservationType<IDilutionOfPrecisionObservation>("DilutionOfPrecision");
        public static readonly ObservationType<IEpochObservation> Epoch = new ObservationType<IEpochObservation>("Epoch");
        public static readonly ObservationType<IGpsTimeObservation> GpsTime = new ObservationType<IGpsTimeObservation>("GpsTime");
        public static readonly ObservationType<IHDSolutionTypeObservation> HDSolutionType = new ObservationType<IHDSolutionTypeObservation>("HDSolutionType");
        public static readonly ObservationType<IPrecisionObservation> Precision = new ObservationType<IPrecisionObservation>("Precision");
        public static readonly ObservationType<ISatellitesObservation> Satellites = new ObservationType<ISatellitesObservation>("Satellites");
        public static readonly ObservationType<ISolutionTypeObservation> SolutionType = new ObservationType<ISolutionTypeObservation>("SolutionType");
        public static readonly ObservationType<IVelocityObservation> Velocity = new ObservationType<IVelocityObservation>("Velocity");
    }
}
