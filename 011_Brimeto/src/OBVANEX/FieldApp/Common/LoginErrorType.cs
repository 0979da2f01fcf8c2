namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum LoginErrorType
  {
    /// <summary>
    /// None is 0, the default when no error has been set.
    /// </summary>
    None,
    UsageLimitReached,
    Username,
    Password,
    NoConnectivity,
    UsageLimitExceeded,
    Unauthorized
  }
}
