// Stand-in for namespaces of the receiver SDK that callers import without using a type from them.
namespace Brimeto.BRANELOR.GalneNix.Oyster.Core.Settings
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.ReceivedData
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.NetworkUtilities
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.Oyster.Utility
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.CoralReef.Facades
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Brimeto.BRANELOR.GalneNix.CoralReef.Services.Devices.Metadata
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Oyster.Core.Services
{
    internal static class NamespaceAnchor
    {
    }
}
