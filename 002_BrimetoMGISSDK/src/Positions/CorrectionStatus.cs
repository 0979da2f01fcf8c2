namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// How a position was corrected: when, to what kind of solution, from which source, and how
    /// the antenna was occupying the point.
    /// </summary>
    public class CorrectionStatus
    {
        public enum Type
        {
            None,
            Autonomous,
            PseudorangeRealtime,
            PseudorangePostprocessed,
            CarrierPhaseRealtime,
            CarrierPhasePostprocessed,
            CarrierPhaseRealtimeFixedWl,
            CarrierPhasePostprocessedFixedWl,
            SingleBand,
            SingleBandCode,
            SingleBandFixed,
            DualBand,
            DualBandCode,
            DualBandFixed,
            Rtk,
            _1m,
            _30cm,
        }

        /// <summary>
        /// Real and Current (the correction is current) are the names the receivers give Realtime.
        /// </summary>
        public enum Time
        {
            None,
            Realtime,
            Postprocessed,
            NotCurrent,
            Real = Realtime,
            Current = Realtime,
        }

        public enum Source
        {
            None,
            RTCM,
            _3rdParty,
        }

        public enum Occupation
        {
            Unknown,
            Static,
            Dynamic,
            StopAndGo,
            Base,
            Occupation,
        }

        public CorrectionStatus(Time time) : this(time, Type.None, Source.None, Occupation.Unknown) { }

        public CorrectionStatus(Time time, Type type, Source source, Occupation occupation)
        {
            TimeFlag = time;
            TypeFlag = type;
            SourceFlag = source;
            OccupationFlag = occupation;
        }

        public Time TimeFlag { get; private set; }
        public Type TypeFlag { get; private set; }
        public Source SourceFlag { get; private set; }
        public Occupation OccupationFlag { get; private set; }
    }
}
