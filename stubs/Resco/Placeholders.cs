// Stand-in for Resco namespaces that callers import but take nothing from.
namespace Resco.KeyboardPro.CF3
{
    internal static class NamespacePlaceholder { }
}

namespace Resco.Controls.OutlookControls
{
    internal static class NamespacePlaceholder { }
}

namespace Resco.UIElements.Predesigned
{
    internal static class NamespacePlaceholder { }
}
