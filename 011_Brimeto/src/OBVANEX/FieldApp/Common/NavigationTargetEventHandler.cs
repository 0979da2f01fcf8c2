/*
 * Handler signature that carries one NavigationTarget instance.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void NavigationTargetEventHandler(NavigationTarget navigationTarget);
}
