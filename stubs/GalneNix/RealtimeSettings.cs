// Stand-in for the receiver SDK's realtime-correction settings (GalneNix Oyster.GNSS.RTC.SendData):
// what the app hands the engine to say where corrections come from.
using System;
using Brimeto.BRANELOR.GalneNix.Oyster.Core;

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData
{
    public enum RTCSourceType
    {
        None,
        SBAS,
        OmniSTAR,
        InternetNTRIP
    }

    public enum RTCBackupSourceType
    {
        None,
        SBAS
    }

    public enum RTCAgeLimit
    {
        FiveSeconds,
        TenSeconds,
        FifteenSeconds,
        TwentySeconds,
        TwentyFiveSeconds,
        NoLimit
    }

    public enum InternetServerType
    {
        InternetClient,
        InternetServer,
        InternetBinaryClient
    }

    public enum OmniSTARServiceType
    {
        Default
    }

    public class RTCSettings
    {
        public RTCSourceType Source { get; set; }
        public RTCBackupSourceType BackupSource { get; set; }
        public RTCAgeLimit RTCAgeLimit { get; set; }
    }

    public class SettingsNTRIP
    {
        public NTRIPSourceTableEntry SourceDetails { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class RTCSettingsInternet
    {
        public InternetServerType Server { get; set; }
        public Uri Uri { get; set; }
        public SettingsNTRIP NTRIPSettings { get; set; }
    }

    public class RTCSettingsOmniSTAR
    {
        public OmniSTARServiceType Service { get; set; }
    }

    public class RTCSettingsSBAS
    {
    }

    /// <summary>
    /// New settings take corrections from no source; the settings of a source that is not used
    /// stay null.
    /// </summary>
    public class RealtimeSettings : IRealtimeSettings
    {
        public RealtimeSettings()
        {
            RTCSettings = new RTCSettings();
        }

        public RTCSettings RTCSettings { get; private set; }
        public RTCSettingsInternet InternetSettings { get; set; }
        public RTCSettingsOmniSTAR OmniSTARSettings { get; set; }
        public RTCSettingsSBAS SBASSettings { get; set; }
    }
}
