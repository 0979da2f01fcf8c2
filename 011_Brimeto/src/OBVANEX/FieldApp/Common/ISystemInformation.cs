/*
 * Free and total disk space, each exposed as a long.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface ISystemInformation
  {
    long FreeHardDiskSpace { get; }
    long HardDiskCapacity { get; }
  }
}
