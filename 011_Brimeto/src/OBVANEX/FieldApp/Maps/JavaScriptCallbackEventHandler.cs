/*
 * Handler signature for IJavaScriptHost.Callback, carrying one string.
 */
namespace Brimeto.OBVANEX.FieldApp.Maps
{
  public delegate void JavaScriptCallbackEventHandler(string callback);
}
