/*
 * View models expose a read-only string Key.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IViewModelBase
  {
    string Key { get; }
  }
}
