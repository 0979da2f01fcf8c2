// Namespaces of the data model that callers import but take nothing from.
namespace Brimeto.MGISSDK.Data.RealTime { internal static class NamespacePlaceholder { } }
namespace Brimeto.MGISSDK.Data.Field.Queries { internal static class NamespacePlaceholder { } }
