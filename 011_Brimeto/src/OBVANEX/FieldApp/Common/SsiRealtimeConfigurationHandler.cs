/*
 * Turns a realtime correction configuration into an RTK survey on the receiver. Each apply call
 * first ends any running survey and clears the correction datum and the shared TCP communicator.
 * It then builds survey settings from the first source choice, with a link parameter, a correction
 * source and the optional features chosen by the second source. If settings were built, it starts
 * the survey asynchronously, and the completion callback finishes the start. Internet-based
 * sources put a new TCPCommunicator in a static property that every instance of this class shares,
 * and ApplyNoRealtimeConfiguration clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.BRANELOR.GalneNix.CoralReef.Facades;
using Brimeto.MGISSDK.Utilities;
using Brimeto.Ssi.Connection;
using Brimeto.Ssi.Interfaces.Gnss;
using Brimeto.Ssi.Interfaces.Gnss.Rtk;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class SsiRealtimeConfigurationHandler
    {
        private readonly ISsiRtkSurvey _rtkSurvey;
        /// <summary>
        /// Receives the correction datum of external sources; ApplyNoRealtimeConfiguration resets
        /// it to null.
        /// </summary>
        private RealtimeCoordinateTransformer _realtimeCoordinateTransformer;

        public SsiRealtimeConfigurationHandler(ISsiRtkSurvey rtkSurvey, RealtimeCoordinateTransformer realtimeCoordinateTransformer)
        {
            _rtkSurvey = rtkSurvey;
            _realtimeCoordinateTransformer = realtimeCoordinateTransformer;
        }

        /// <summary>
        /// Static, so all handler instances share one communicator; it is replaced by each internet
        /// link creation and nulled on every teardown.
        /// </summary>
        public static TCPCommunicator CurrentTcpCommunicator { get; set; }

        public void ApplyRealtimeConfiguration(RealtimeConfiguration realtimeConfiguration, MGISSDK.Positions.GnssPosition mostRecentPosition)
        {
            Log.Instance.InfoFormat("SsiRealtimeConfig applying config");
            SurveySettings surveySettings = null;

            IList<IRtkFeature> features = new List<IRtkFeature>();
            string correctionDatum = null;

            // The teardown runs before any new settings are built, so a config that yields no
            // settings leaves no survey running and no datum set.
            ApplyNoRealtimeConfiguration();

            // The zero-baseline feature comes from the second choice and is added only when the
            // receiver supports it with Therion corrections; the same feature list goes to
            // whichever settings the first choice builds.
            if (realtimeConfiguration.SourceChoice2 == RtcRealtimeSourceType.RtcRealtimeSourceSsi)
            {
                if (_rtkSurvey.IsSupported(CorrectionDataSourceType.Therion, RtkFeatureType.ZeroBaseline))
                {
                    features.Add(_rtkSurvey.CreateRtkFeature(RtkFeatureType.ZeroBaseline));
                }
            }

            Log.Instance.DebugFormat("Ssi choice one = {0}", realtimeConfiguration.SourceChoice1);

            // Any exception thrown while building settings is only logged, surveySettings keeps
            // whatever value it had, and a null value means no survey is started.
            try
            {
                Log.Instance.DebugFormat("Supported link paramaters:");
                // These nested loops only log the supported link, source and feature types; an
                // exception from any listing call skips the switch entirely.
                foreach (LinkParameterType linkType in _rtkSurvey.ListSupportedLinkParameterTypes())
                {
                    Log.Instance.DebugFormat("ListSupportedCorrectionDataSourceTypes supported types: for {0}", linkType.ToString());
                    foreach (CorrectionDataSourceType correctionDataSourceType in _rtkSurvey.ListSupportedCorrectionDataSourceTypes(linkType))
                    {
                        Log.Instance.DebugFormat("ListSupportedRtkFeatureTypes supported types for {0}", correctionDataSourceType.ToString());
                        foreach (RtkFeatureType rtkType in _rtkSurvey.ListSupportedRtkFeatureTypes(correctionDataSourceType))
                        {
                            Log.Instance.DebugFormat(rtkType.ToString());
                        }
                    }
                }
                // A first choice with no matching case leaves surveySettings null, so no survey is
                // started.
                switch (realtimeConfiguration.SourceChoice1)
                {
                    case RtcRealtimeSourceType.RtcRealtimeSourceExternal:
                        {
                            var externalConfiguration = realtimeConfiguration.ExternalConfiguration;
                            ExternalInternetConfiguration externalInternetConfiguration = realtimeConfiguration.ExternalInternetConfiguration;

                            
                            // The link, and with it a new shared communicator, is created before
                            // the server type is checked, so a non-NTRIP server still replaces the
                            // communicator but builds no settings.
                            var linkParameter = CreateInternetLinkParameter();

                            if (externalInternetConfiguration.ServerType == RtcInternetServerType.RtcInternetServerNtrip)
                            {
                                var correctionDataSource = _rtkSurvey.CreateCorrectionDataSource(CorrectionDataSourceType.Crd);
                                // If the source does not implement the NTRIP settings interface,
                                // the cast gives null, the next assignments throw, and the catch
                                // below leaves surveySettings null.
                                var crdSource = correctionDataSource as ICorrectionDataSourceNTRIPSettings;
                                // The mount point is the second ';'-separated field: "caster;MP1"
                                // gives "MP1", and a value with no ';' gives an empty mount point.
                                var serverDetails = externalInternetConfiguration.ServerDetails.Split(';');
                                crdSource.MountPoint = (serverDetails.Length > 1) ? serverDetails[1] : "";
                                crdSource.Password = externalInternetConfiguration.Password;
                                crdSource.ServerAddress = externalInternetConfiguration.Url.Replace("http://", "");
                                crdSource.ServerPort = externalInternetConfiguration.Port;
                                crdSource.User = externalInternetConfiguration.UserID;

                                // The password is written as "****" so it never reaches the log.
                                Log.Instance.DebugFormat("Config settings: MP '{0}', PW '{1}', SA '{2}', SP '{3}', Usr '{4}'",
                                    crdSource.MountPoint, "****", crdSource.ServerAddress, crdSource.ServerPort.ToString(), crdSource.User);
                                surveySettings = new SurveySettings(linkParameter, correctionDataSource, features);
                            }
                            // The datum is taken from the external configuration whether or not
                            // settings were built; every other source leaves it null.
                            correctionDatum = externalConfiguration.CorrectionDatum;
                            break;
                        }
                    case RtcRealtimeSourceType.RtcRealtimeSourceInternetRtx:
                        {
                            var linkParameter = CreateInternetLinkParameter();
                            var correctionDataSource = _rtkSurvey.CreateCorrectionDataSource(CorrectionDataSourceType.RTX);
                            var rtxSettings = (ICorrectionDataSourceRtxSettings)correctionDataSource;
                            // Plates are looked up at the most recent position, given as
                            // longitude, latitude and altitude; an empty result makes First()
                            // throw, and the catch means no survey is started.
                            var tectonicPlates = rtxSettings.GetTectonicPlates(new Coordinates(mostRecentPosition.Longitude, mostRecentPosition.Latitude, mostRecentPosition.Altitude));

                            rtxSettings.TectonicPlate = tectonicPlates.First().TectonicPlate;
                            surveySettings = new SurveySettings(linkParameter, correctionDataSource, features);
                            break;
                        }
                    case RtcRealtimeSourceType.RtcRealtimeSourceSatelliteRtx:
                        {
                            var linkParameter = _rtkSurvey.CreateLinkParameter(LinkParameterType.Satellite);
                            var correctionDataSource = _rtkSurvey.CreateCorrectionDataSource(CorrectionDataSourceType.RTX);
                            var rtxSettings = (ICorrectionDataSourceRtxSettings)correctionDataSource;
                            var tectonicPlates = rtxSettings.GetTectonicPlates(new Coordinates(mostRecentPosition.Longitude, mostRecentPosition.Latitude, mostRecentPosition.Altitude));

                            rtxSettings.TectonicPlate = tectonicPlates.First().TectonicPlate;
                            surveySettings = new SurveySettings(linkParameter, correctionDataSource, features);
                            break;
                        }
					case RtcRealtimeSourceType.RtcRealtimeSourceSsi:
						{
							// An SSI first choice pairs the Therion correction source with the
							// Therion cell-modem link.
							var linkParameter = _rtkSurvey.CreateLinkParameter(LinkParameterType.TherionCellModem);
							var correctionDataSource = _rtkSurvey.CreateCorrectionDataSource(CorrectionDataSourceType.Therion);
							surveySettings = new SurveySettings(linkParameter, correctionDataSource, features);

							break;
						}
                }               
            }
            catch (Exception ex)
            {
                Log.Instance.ErrorFormat("First choice error {0}", ex.Message);
                Log.Instance.ErrorFormat(ex.StackTrace);
            }

            if (surveySettings != null)
            {
                try
                {
                    Log.Instance.InfoFormat("BeginStartSurvey");
                    // The call returns before the connection is made; OnConnectionCompleted runs
                    // when the start finishes.
                    _rtkSurvey.BeginStartSurvey(surveySettings, OnConnectionCompleted);
                    // This line is reached only when BeginStartSurvey does not throw; otherwise
                    // the datum stays null from the teardown.
                    _realtimeCoordinateTransformer.CorrectionDatum = correctionDatum;
                }
                catch (Exception e)
                {
                    Log.Instance.Error("Exception calling StartSurvey: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Completes the asynchronous start; a failure reported by EndStartSurvey is only logged
        /// and is not passed to the caller of ApplyRealtimeConfiguration.
        /// </summary>
        private void OnConnectionCompleted(IAsyncResult ar)
        {
            Log.Instance.InfoFormat("Ssi OnConnectionCompleted RealtimeConfig");
            try
            {
                _rtkSurvey.EndStartSurvey(ar);
            }
            catch (Exception e)
            {
                Log.Instance.Error("Exception calling StartSurvey: " + e.Message);
                Log.Instance.Error(e.StackTrace);
            }
        }

        public void ApplyNoRealtimeConfiguration()
        {
            Log.Instance.InfoFormat("Ssi ApplyNoRealtimeConfiguration");
            try
            {           
                // EndSurvey is called only in the Idle or InSurvey states; in any other state the
                // survey is left as it is.
                if ((_rtkSurvey.SurveyState == SurveyState.Idle) || (_rtkSurvey.SurveyState == SurveyState.InSurvey))
                {
                    _rtkSurvey.EndSurvey();
                }

            }
            catch (Exception ex)
            {
                Log.Instance.ErrorFormat("ApplyNoRealtimeConfiguration error: {0}", ex.Message);
                Log.Instance.ErrorFormat(ex.StackTrace);
            }

            if (_realtimeCoordinateTransformer != null)
            {
                _realtimeCoordinateTransformer.CorrectionDatum = null;
            }

            // Clears the shared communicator even when ending the survey failed.
            CurrentTcpCommunicator = null;
        }

        private ILinkParameter CreateInternetLinkParameter()
        {
            // If the link does not implement the controller-internet settings interface, the cast
            // gives null and setting Communicator throws, which the caller's catch handles.
            var linkParameter = _rtkSurvey.CreateLinkParameter(LinkParameterType.ControllerInternet);
            var internetSettings = linkParameter as ILinkParameterControllerInternetSettings;

            // Each call replaces the shared communicator, so it always refers to the one attached
            // to the most recent internet link.
            CurrentTcpCommunicator = new TCPCommunicator();
            internetSettings.Communicator = CurrentTcpCommunicator;

            return linkParameter;
        }

    }
}
