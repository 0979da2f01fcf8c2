// Stand-in for namespaces of outside libraries that the field app imports without using a type
// from them: AtlasCore and CommonCore.ExtensionMethods (libraries not in the repository, owner not
// known) and GalaSoft.MvvmLight.CollectionHelpers (absent from the MvvmLightLibs package served).
// A namespace exists in an assembly only through a type, hence the anchors.
namespace AtlasCore
{
    internal static class NamespaceAnchor
    {
    }
}

namespace CommonCore.ExtensionMethods
{
    internal static class NamespaceAnchor
    {
    }
}

namespace GalaSoft.MvvmLight.CollectionHelpers
{
    internal static class NamespaceAnchor
    {
    }
}
