/*
 * Inspection item kinds. Feature is the default zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum InspectionType
  {
    Feature,
    Inspection,
    UnassignedInspection,
    UnassignedInspectionDone
  }
}
