/*
 * Login outcome categories. None is zero and therefore the default.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum LoginErrorType
  {
    None,
    Warning,
    UsageLimitReached,
    Error,
    Username,
    Password,
    NoConnectivity,
    UsageLimitExceeded,
    Unauthorized
  }
}
