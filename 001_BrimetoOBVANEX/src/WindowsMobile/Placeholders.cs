// Namespaces that callers import but take nothing from.
namespace Brimeto.OBVANEX.WindowsMobile.Application
{
    internal static class NamespacePlaceholder { }
}
