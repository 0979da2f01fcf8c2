/*
 * Declares the delegate signature for button click handlers that take ButtonClickEventArgs.
 */
using System.Windows.Forms;
using Resco.Drawing;
using Resco.UIElements;

namespace Brimeto.OBVANEX.WindowsMobile
{
	public delegate void ButtonClickEventHandler(object sender, ButtonClickEventArgs e);
}
