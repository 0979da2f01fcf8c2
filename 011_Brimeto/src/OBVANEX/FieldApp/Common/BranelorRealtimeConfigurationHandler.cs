/*
 * Turns the app's real-time correction configuration into GNSS engine settings, then hands those
 * settings to the engine and the correction datum to the coordinate transformer.
 * ApplyRealtimeConfiguration converts the primary source, backup source and age limit, adds
 * internet, OmniSTAR or SBAS settings for the chosen sources, and calls DoApply.
 * ApplyNoRealtimeConfiguration applies a fixed setup with no corrections through the same DoApply.
 * The converters throw on values they don't map, and they run before DoApply, so a failed
 * conversion leaves the engine's earlier settings in place.
 */
using System;
using Brimeto.BRANELOR.GalneNix.Oyster;
using Brimeto.BRANELOR.GalneNix.Oyster.Core;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity;
using Brimeto.MGISSDK.Utilities;
using Brimeto.MGISSDK.Data.Common;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class BranelorRealtimeConfigurationHandler
	{
        /// <summary>
        /// Receives the finished settings object in DoApply, set as one object on each apply.
        /// </summary>
        private readonly IGNSSEngineAdapter _gnssEngine;

	    /// <summary>
	    /// Gets the correction datum on every apply, including null when the primary source is not
	    /// external corrections.
	    /// </summary>
	    private RealtimeCoordinateTransformer _realtimeCoordinateTransformer;



	    public BranelorRealtimeConfigurationHandler(IGNSSEngineAdapter gnssEngine, RealtimeCoordinateTransformer realtimeCoordinateTransformer)
	    {
	        _gnssEngine = gnssEngine;
	        _realtimeCoordinateTransformer = realtimeCoordinateTransformer;
		}

		public void ApplyRealtimeConfiguration(RealtimeConfiguration realtimeConfiguration)
        {
            // Starts from a new settings object, so nothing from an earlier apply carries over
            // into this one.
            RealtimeSettings realtimeSettings = new RealtimeSettings();
            // An unmapped primary choice throws ArgumentException here, before any settings reach
            // the engine.
            realtimeSettings.RTCSettings.Source = ConvertSourceType(realtimeConfiguration.SourceChoice1);
            // Only None and SBAS are accepted as the second choice; any other value throws
            // ArgumentException, again before anything is applied.
            realtimeSettings.RTCSettings.BackupSource = ConvertBackupSourceType(realtimeConfiguration.SourceChoice2);
            realtimeSettings.RTCSettings.RTCAgeLimit = ConvertRealtimeAgeLimit(realtimeConfiguration.RealtimeAgeLimit);
            // Stays null unless the primary source is external corrections, and DoApply passes the
            // value to the transformer as it is.
            string correctionDatum = null;
            switch (realtimeConfiguration.SourceChoice1)
            {
                // Both ExternalConfiguration and ExternalInternetConfiguration are read without
                // null checks, so both must be set for this source.
                case RtcRealtimeSourceType.ExternalCorrections:
                    var externalConfiguration = realtimeConfiguration.ExternalConfiguration;
                    var externalInternetConfiguration = realtimeConfiguration.ExternalInternetConfiguration;
                    realtimeSettings.InternetSettings = new RTCSettingsInternet();
                    realtimeSettings.InternetSettings.NTRIPSettings = new SettingsNTRIP();
                    // The source table entry is parsed from the stored server details string; a
                    // null result only changes which log line is written below.
                    realtimeSettings.InternetSettings.NTRIPSettings.SourceDetails = NTRIPSourceTableEntry.FromString(externalInternetConfiguration.ServerDetails);
                    realtimeSettings.InternetSettings.Server = ConvertInternetSourceType(externalInternetConfiguration.ServerType);

                    // The configured port replaces any port given in the URL text, so a URL that
                    // names port 80 with a Port of 2101 yields a Uri on port 2101.
                    var uriBuilder = new UriBuilder(externalInternetConfiguration.Url);
                    uriBuilder.Port = externalInternetConfiguration.Port;
                    realtimeSettings.InternetSettings.Uri = uriBuilder.Uri;

                    realtimeSettings.InternetSettings.NTRIPSettings.Username = externalInternetConfiguration.UserID;
                    realtimeSettings.InternetSettings.NTRIPSettings.Password = externalInternetConfiguration.Password;

                    string ntripInfo = string.Empty;
                    if (realtimeSettings.InternetSettings.NTRIPSettings.SourceDetails != null)
                    {
                        // The password is not written to the log: a set password shows as four
                        // asterisks and an empty one as nothing.
                        ntripInfo = string.Format("Internet settings: Type {0}, URL {1}, details {2}, Un {3}, pw {4}", 
                                                    realtimeSettings.InternetSettings.Server,
                                                    realtimeSettings.InternetSettings.Uri,
                                                    realtimeSettings.InternetSettings.NTRIPSettings.SourceDetails.MountPoint,
                                                    realtimeSettings.InternetSettings.NTRIPSettings.Username,
                                                    string.IsNullOrEmpty(realtimeSettings.InternetSettings.NTRIPSettings.Password) ? string.Empty : "****");
                    }
                    else
                    {
                        ntripInfo = string.Format("Internet settings: Type {0}, URL {1}",
                                                    realtimeSettings.InternetSettings.Server,
                                                    realtimeSettings.InternetSettings.Uri);
                    }
                    Log.Instance.Debug(ntripInfo);

                    correctionDatum = externalConfiguration.CorrectionDatum;

                    var externalInfo = string.Format("External settings: Source {0}, Datum {1}",
                                                    realtimeSettings.RTCSettings.Source,
                                                    correctionDatum);
                    Log.Instance.Debug(externalInfo);


                    break;
                // Only the server type is set for this source; no URI, credentials or source
                // details are filled in.
                case RtcRealtimeSourceType.InternetNtrip:
                    realtimeSettings.InternetSettings = new RTCSettingsInternet();
                    realtimeSettings.InternetSettings.Server = InternetServerType.InternetBinaryClient;
                    
                    break;
                case RtcRealtimeSourceType.OmniSTAR:
                    realtimeSettings.OmniSTARSettings = new RTCSettingsOmniSTAR();
                    realtimeSettings.OmniSTARSettings.Service = OmniSTARServiceType.Default;
                    break;
            }

            // Runs after the switch and checks both choices, so SBAS settings are added whether
            // SBAS is the primary or the backup source.
            if (realtimeConfiguration.SourceChoice1 == RtcRealtimeSourceType.SBAS ||
                realtimeConfiguration.SourceChoice2 == RtcRealtimeSourceType.SBAS)
            {
                realtimeSettings.SBASSettings = new RTCSettingsSBAS();
            }

            DoApply(realtimeSettings, correctionDatum);
        }

        /// <summary>
        /// Switches corrections off: no primary or backup source, a 25 second age limit, and a null
        /// correction datum.
        /// </summary>
        public void ApplyNoRealtimeConfiguration()
        {
            RealtimeSettings realtimeSettings = new RealtimeSettings();
            realtimeSettings.RTCSettings.Source = RTCSourceType.None;
            realtimeSettings.RTCSettings.BackupSource = RTCBackupSourceType.None;
            realtimeSettings.RTCSettings.RTCAgeLimit = RTCAgeLimit.TwentyFiveSeconds;

            DoApply(realtimeSettings, null);
        }

        /// <summary>
        /// Logs the three source settings, then sets the engine's settings and after that the
        /// transformer's datum.
        /// </summary>
        private void DoApply(RealtimeSettings realtimeSettings, string correctionDatum)
        {
            var output = string.Format("Real-time settings: Choice1 {0}, Choice2 {1}, AgeLimit {2}", realtimeSettings.RTCSettings.Source, realtimeSettings.RTCSettings.BackupSource, realtimeSettings.RTCSettings.RTCAgeLimit);
            Log.Instance.Debug(output);

            _gnssEngine.RealtimeSettings = realtimeSettings;
            _realtimeCoordinateTransformer.CorrectionDatum = correctionDatum;
        }

        private static RTCSourceType ConvertSourceType(RtcRealtimeSourceType sourceType)
        {
            switch (sourceType)
            {
                case RtcRealtimeSourceType.None: return RTCSourceType.None;
                // External corrections and Internet NTRIP map to the same engine source; what
                // tells them apart is the internet settings built in ApplyRealtimeConfiguration.
                case RtcRealtimeSourceType.ExternalCorrections: return RTCSourceType.InternetNTRIP;
                case RtcRealtimeSourceType.InternetNtrip: return RTCSourceType.InternetNTRIP;
                case RtcRealtimeSourceType.SBAS: return RTCSourceType.SBAS;
                case RtcRealtimeSourceType.OmniSTAR: return RTCSourceType.OmniSTAR;
                default: throw new ArgumentException("Unsupported real-time source type");
            }
        }

        private static RTCBackupSourceType ConvertBackupSourceType(RtcRealtimeSourceType sourceType)
        {
            switch (sourceType)
            {
                case RtcRealtimeSourceType.None: return RTCBackupSourceType.None;
                case RtcRealtimeSourceType.SBAS: return RTCBackupSourceType.SBAS;
                default: throw new ArgumentException("Unsupported real-time backup source type");
            }
        }

        /// <summary>
        /// Maps each age limit one to one; an unknown value throws a plain Exception with no
        /// message.
        /// </summary>
        private static RTCAgeLimit ConvertRealtimeAgeLimit(RtcRealtimeAgeLimit ageLimit)
        { 
            switch (ageLimit)
            {
                case RtcRealtimeAgeLimit.FiveSeconds: return RTCAgeLimit.FiveSeconds;
                case RtcRealtimeAgeLimit.TenSeconds: return RTCAgeLimit.TenSeconds;
                case RtcRealtimeAgeLimit.FifteenSeconds: return RTCAgeLimit.FifteenSeconds;
                case RtcRealtimeAgeLimit.TwentySeconds: return RTCAgeLimit.TwentySeconds;
                case RtcRealtimeAgeLimit.TwentyFiveSeconds: return RTCAgeLimit.TwentyFiveSeconds;
                case RtcRealtimeAgeLimit.NoLimit: return RTCAgeLimit.NoLimit;
                default: throw new Exception();
            }
        }

	    private static RtcSourceBaseType ConvertSourceBaseType(RtcSourceBaseType sourceBaseType)
        {
            switch (sourceBaseType)
            {
                case RtcSourceBaseType.Custom: return RtcSourceBaseType.Custom;
                case RtcSourceBaseType.Site: return RtcSourceBaseType.Site;
                case RtcSourceBaseType.Wgs84: return RtcSourceBaseType.Wgs84;
                default: throw new Exception();
            }
        }

	    /// <summary>
	    /// Maps the three NTRIP server roles to the engine's internet server types; any other value
	    /// throws.
	    /// </summary>
	    private static InternetServerType ConvertInternetSourceType(RtcInternetServerType serverType)
        {
            switch (serverType)
            {
                case RtcInternetServerType.NTRIPClient: return InternetServerType.InternetClient;
                case RtcInternetServerType.NTRIPServer: return InternetServerType.InternetServer;
                case RtcInternetServerType.NTRIPBinaryClient: return InternetServerType.InternetBinaryClient;
                default: throw new Exception();
            }
        }


    }
}
