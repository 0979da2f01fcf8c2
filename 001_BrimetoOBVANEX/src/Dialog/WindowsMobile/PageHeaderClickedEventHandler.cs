/*
 * Declares the delegate signature for handlers of page header click events.
 */
using Resco.UIElements;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
	public delegate void PageHeaderClickedEventHandler(object sender, PageHeaderClickedEventArgs e);
}
