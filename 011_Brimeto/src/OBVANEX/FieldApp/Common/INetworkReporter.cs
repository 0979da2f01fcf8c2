/*
 * Reports a NetworkType value through one read-only property.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface INetworkReporter
  {
    NetworkType Type { get; }
  }
}
