// Namespaces that callers import but take nothing from.
namespace Brimeto.MGISSDK.Styling { internal static class NamespacePlaceholder { } }
namespace Brimeto.MGISSDK.Security { internal static class NamespacePlaceholder { } }
namespace Brimeto.MGISSDK.FieldWork { internal static class NamespacePlaceholder { } }
namespace Brimeto.MGISSDK.DataStore.Configuration { internal static class NamespacePlaceholder { } }
namespace Brimeto.MGISSDK.Controls.WindowsMobile { internal static class NamespacePlaceholder { } }
