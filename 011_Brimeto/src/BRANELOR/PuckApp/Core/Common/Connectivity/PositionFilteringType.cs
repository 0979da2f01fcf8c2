/*
 * Position filtering modes. None is the zero value and therefore the default.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
	public enum PositionFilteringType
	{
		None,
		HighAccuracyNotAllowed
	}
}
