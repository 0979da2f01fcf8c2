/*
 * Declares the handler signature for events passing TooltipCallbackEventArgs.
 */
namespace Brimeto.MGISSDK.Controls
{
	public delegate void TooltipCallbackEventHandler(object sender, TooltipCallbackEventArgs e);
}
