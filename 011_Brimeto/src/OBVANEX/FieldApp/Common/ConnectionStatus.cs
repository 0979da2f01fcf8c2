/*
 * Connectivity and authorization states. NotConnected is the default zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum ConnectionStatus
  {
    NotConnected,
    NotConnectedWifiOnly,
    ConnectedNotAuthorized,
    ConnectedAuthorizationFailed,
    ConnectedAuthorized,
    Unknown
  }
}
