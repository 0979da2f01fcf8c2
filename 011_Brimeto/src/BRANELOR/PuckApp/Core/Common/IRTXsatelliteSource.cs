/*
 * Pairs a settable name with an RTX satellite frequency value. Prompt is the only member without a
 * setter.
 */
using Brimeto.BRANELOR.GalneNix.Oyster.Core;
using Brimeto.BRANELOR.GalneNix.Oyster.Core.Settings;

namespace Brimeto.BRANELOR.PuckApp.Core.Common
{
    public interface IRTXSatelliteSource
    {
        string Name { get; set; }
        string Prompt { get; }
        GNSSConstants.OmniSTAR.SVFrequencyRTX SatelliteSource { get; set; }


    }
}
