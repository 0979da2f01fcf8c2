/*
 * Option groupings by status or by layer. Status is zero.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum OptionGroupType
  {
    Status,
    Layer
  }
}
