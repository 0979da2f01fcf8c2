using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public static class DistanceFormatter
	{
		/// <summary>
		/// A distance in metres, in the unit system of the settings.
		/// </summary>
		public static string FormatDistance(double distance)
		{
			return DistanceConverter.Format(distance, SettingsManager.Instance.UnitSystem);
		}
	}
}
