/*
 * Runs script text and returns a string. The Callback event delivers strings the other way.
 */
namespace Brimeto.OBVANEX.FieldApp.Maps
{
  public interface IJavaScriptHost
  {
    event JavaScriptCallbackEventHandler Callback;
    string InvokeScript(string script);
  }
}
