/*
 * Six read-only flags mark which correction fields are mandatory. The profile also carries the
 * primary correction type and the internet source type.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common;

namespace Brimeto.BRANELOR.PuckApp.UI.Common.RealtimeConfig
{
	public interface IConfigurationVaidationProfile
	{
		bool IsUrlMandatory { get; }
		bool IsPortMandatory { get; }
		bool IsSatelliteTypeMandatory { get; }
		bool IsNTRIPTableMandatory { get; }
		bool IsUsernameMandatory { get; }
		bool IsPasswordMandatory { get; }

		SettingsManager.CorrectionType PrimarySourceType { get; }
		SettingsManager.InternetSourceType InternetSourceType { get; }
	}
}
