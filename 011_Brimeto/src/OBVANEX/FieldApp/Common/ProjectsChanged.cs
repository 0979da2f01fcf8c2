/*
 * Handler signature whose flag tells whether projects were added.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void ProjectsChangedEventHandler(bool projectsAdded);
}
