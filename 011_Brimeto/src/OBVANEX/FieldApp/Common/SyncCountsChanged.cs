/*
 * Parameterless handler, so listeners receive no counts in the call.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void SyncCountsChangedEventHandler();
}
