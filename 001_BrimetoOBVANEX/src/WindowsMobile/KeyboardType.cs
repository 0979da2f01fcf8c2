/*
 * Declares an enum of two keyboard kinds, whose values default to 0 and 1.
 */
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using Resco.Controls.OutlookControls;
using Resco.UIElements;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.WindowsMobile
{
	public enum KeyboardType
	{
		Brimeto,
		Resco
	}
}
