/*
 * Declares the two date display formats and the signature for date-time picker click handlers.
 */
using Resco.UIElements;
using OpenNETCF.Windows.Forms;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
	public enum DateElementFormat
	{
		Short,
		LongDate
	}

	public delegate void DateTimePickerClickedEventHandler(object sender, DateTimePickerClickedEventArgs e);
}
