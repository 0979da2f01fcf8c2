/*
 * Handler that receives the collected geometry and an incremental-change flag.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void GeometryChangedEventHandler(CollectedGeometry collectedGeometry, bool incremental);
}
