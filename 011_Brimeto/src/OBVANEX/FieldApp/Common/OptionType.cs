/*
 * The first three names repeat FeatureStatus names, but their values are 0 to 2, not 1, 2 and 4.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum OptionType
  {
    NotUpdated,
    Updated,
    Collected,
    UserLayer
  }
}
