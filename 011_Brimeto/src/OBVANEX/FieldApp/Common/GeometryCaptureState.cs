/*
 * Geometry capture modes. None is zero and therefore the default.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
	public enum GeometryCaptureState
	{
		None,
		Tracking,
		Digitizing
	}
}
