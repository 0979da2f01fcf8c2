/*
 * Feature sort keys. CreationTime is the default zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum FeatureSortOrder
  {
    CreationTime,
    Layer,
    Label1,
    Label2,
    Distance,
    Status
  }
}
