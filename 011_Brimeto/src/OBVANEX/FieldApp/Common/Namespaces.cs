// Namespaces the field app's files import and whose types live in the Android host's code, which is
// not in the repository; each is declared here empty so the imports resolve.
namespace Brimeto.OBVANEX.FieldApp.Common.Adapters.Android { }
namespace Brimeto.OBVANEX.FieldApp.Core.Services { }
namespace Brimeto.OBVANEX.FieldApp.Interfaces { }
namespace Brimeto.OBVANEX.FieldApp.Tasks { }
namespace Brimeto.OBVANEX.FieldApp.Views { }
namespace Brimeto.OBVANEX.GenericUtility { }
namespace Brimeto.OBVANEX.Welcome { }
// Imported by LeafletMap; 002 can't hold it (it would hide System.Drawing's Graphics there).
namespace Brimeto.MGISSDK.Graphics { }
