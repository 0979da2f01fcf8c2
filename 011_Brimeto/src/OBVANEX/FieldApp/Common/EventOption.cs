/*
 * Handler signature that reports one changed Option.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void EventOptionChanged(Option option);
}
