/*
 * Declares an editable correction-source configuration. It covers settable primary and secondary
 * sources, URL, port, NTRIP table, credentials, internet source type and RTX satellite source.
 * URL, port, username and password each have their own dirty and valid flags, and ValidationErrors
 * collects messages. The primary and secondary sources also have read-only Applied counterparts,
 * which sit next to ApplyConfiguration, RevertToAppliedConfiguration and the
 * AppliedConfigurationChanged event. Arrays and lists supply the choices the settable sources can
 * take.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.Oyster.Core;
using Brimeto.BRANELOR.GalneNix.Oyster.Core.Settings;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;
using Brimeto.BRANELOR.PuckApp.Common.RealtimeConfig;

namespace Brimeto.BRANELOR.PuckApp.Core.Common
{
  public interface IGNSSConfigurationManager
  {
    bool IsDirty { get; }
    bool IsUrlDirty { get; }
    bool IsPortDirty { get; }
    bool IsUsernameDirty { get; }
    bool IsPasswordDirty { get; }
    bool HighAccuracySourcesAreAllowed { get; set; }
    event ProtectedEventHandler AppliedConfigurationChanged;
    /// <summary>
    /// IsEditingMode has a public setter, so callers can switch editing on and off themselves.
    /// </summary>
    bool IsEditingMode { get; set; }
    bool HasValidData { get; }
    bool IsUrlValid { get; }
    bool IsPortValid { get; }
    bool IsNTRIPTableValid { get; }
    bool IsUsernameValid { get; }
    bool IsPasswordValid { get; }
    List<string> ValidationErrors { get; }
    String CreateErrorMsg { get; }
    String InternetSourceTypeString { get; }
    CorrectionSource[] PrimarySources { get; }
    CorrectionSource[] SecondarySources { get; }
    /// <summary>
    /// This is the only lookup here that takes an argument. It turns a satellite frequency value
    /// into a display name.
    /// </summary>
    string GetSatelliteSourceName(GNSSConstants.OmniSTAR.SVFrequencyRTX source);
    String SelectedNTRIPServerTableString { get; }
    CorrectionSource PrimaryCorrectionSourceApplied { get; }
    CorrectionSource PrimaryCorrectionSource { get; set; }
    String PrimarySourcePort { get; set; }
    String PrimarySourceUrl { get; set; }
    String InternetServerUrl { get; }
    CorrectionSource SecondaryCorrectionSourceApplied { get; }
    CorrectionSource SecondaryCorrectionSource { get; set; }
    bool IsPrimaryAnInternetSource { get; }
    NTRIPSourceTableEntry SelectedNTRIPServerTable { get; set; }
    String PrimarySourceUsername { get; set; }
    String PrimarySourcePassword { get; set; }
    InternetTypeWrapper[] InternetSourceTypes { get; }
    SettingsManager.InternetSourceType InternetSourceType { get; set; }
    List<IRTXSatelliteSource> RTXSatelliteSources { get; }
    IRTXSatelliteSource SelectedRTXSatelliteSource { get; set; }

    void RegisterBaselineSettings();

    void ApplyConfiguration();

    void RevertToAppliedConfiguration();

    /// <summary>
    /// Here RealtimeSettings is read-only, while IGNSSEngineAdapterFilter declares the same
    /// property with a setter.
    /// </summary>
    IRealtimeSettings RealtimeSettings { get; }
  
  }
}
