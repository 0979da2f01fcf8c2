/*
 * Holds one position and velocity fix, the payload of the OnPosition event delegate. The
 * constructor sets the enum fields to their unknown or none members and creates the four nested
 * objects, so a new instance starts with non-null Position, Velocity, CEA and PPA.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing position velocity data
    /// </summary>
    public class PositionVelocity
    {
        public PositionVelocity()
        {
            CorrectionType = CorrectionType.CorrectionType_Uncorrected;
            CorrectionSourceType = CorrectionSourceType.CorrectionSourceType_Unknown;
            FrequencyAlgorithm = FrequencyAlgorithmType.FrequencyAlgorithmType_NotApplicable;
            // A new fix reads as L1 only.
            FrequencyMask = (int)FrequencyType.FrequencyType_L1;
            OccupationType = OccupationType.OccupationType_Unknown;
            EngineType = EngineType.EngineType_None;
            RTXPositionType = RTXType.RTXType_None;
            TimeOfPosition = 0.0;

            Position = new Position();
            Velocity = new Velocity();
            CEA = new AccuracyEstimate();
            PPA = new AccuracyEstimate();
        }

        public Position Position { get; set; }
        public Velocity Velocity { get; set; }
        public AccuracyEstimate CEA { get; set; }
        public AccuracyEstimate PPA { get; set; }
        /// <summary>
        /// Not set by the constructor, so it starts at 0; SolutionTimeType likewise starts at its 0
        /// value.
        /// </summary>
        public Int32 InUseSVCount { get; set; }
        public CorrectionType CorrectionType { get; set; }
        public CorrectionSourceType CorrectionSourceType { get; set; }
        public SolutionTimeType SolutionTimeType { get; set; }
        public OccupationType OccupationType { get; set; }
        /// <summary>
        /// Holds FrequencyType flags OR-ed together, e.g. L1 | L2 gives 1 | 2 = 3.
        /// </summary>
        public Int32 FrequencyMask { get; set; }
        public FrequencyAlgorithmType FrequencyAlgorithm { get; set; }
        public EngineType EngineType { get; set; }
        public RTXType RTXPositionType { get; set; }
        public Double TimeOfPosition { get; set; }
    }
}
