// Stand-in for the receiver SDK's description of how a position was corrected (GalneNix Oyster.Receiver).
using System;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;

namespace Brimeto.BRANELOR.GalneNix.Oyster.Receiver
{
    public class Augmentation
    {
        public enum SolutionType
        {
            /// <summary>
            /// No corrections were applied.
            /// </summary>
            Automatic,
            Code,
            Float,
            Fixed
        }

        public enum EngineType
        {
            None,
            SBAS,
            NonRTK,
            RTK,
            RTK2,
            RTX
        }

        /// <summary>
        /// Where the corrections came from; InternetRTX stands for any corrections over the internet.
        /// </summary>
        public enum SourceType
        {
            None,
            InternetRTX,
            OmniSTAR,
            SBAS
        }

        [Flags]
        public enum FrequencyType
        {
            None = 0,
            SingleBand = 1,
            DualBand = 2
        }

        public enum OccupationType
        {
            Unknown,
            Static,
            Dynamic,
            Base
        }

        public SolutionType Solution { get; set; }
        public EngineType Engine { get; set; }
        public SourceType Source { get; set; }
        public FrequencyType Frequency { get; set; }
        public OccupationType Occupation { get; set; }
        public RTXType RTXPositionType { get; set; }
    }
}
