/*
 * Handler signature that carries one NavigationInfo instance.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
    public delegate void NavigationInfoEventHandler(NavigationInfo navigationInfo);
}
