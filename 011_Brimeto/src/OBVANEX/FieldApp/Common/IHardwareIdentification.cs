/*
 * Returns a hardware identifier string from a method call.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IHardwareIdentification
  {
    string GetHardwareId();
  }
}
