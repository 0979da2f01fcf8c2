/*
 * Handler signature whose flag tells whether jobs were added.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void JobsChangedEventHandler(bool jobsAdded);
}
