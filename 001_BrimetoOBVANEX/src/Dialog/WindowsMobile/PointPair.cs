/*
 * Groups two points into one small internal value type with public fields.
 */
using System.Drawing;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
	internal struct PointPair
	{
		public Point Point0, Point1;
	}
}
