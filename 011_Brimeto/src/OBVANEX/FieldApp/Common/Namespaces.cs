// Namespaces the field app's files import and whose types live in the Android host's code, which is
// not in the repository; each is declared here empty so the imports resolve.
namespace Brimeto.OBVANEX.FieldApp.Common.Adapters.Android { }
namespace Brimeto.OBVANEX.FieldApp.Core.Services { }
namespace Brimeto.OBVANEX.FieldApp.Interfaces { }
namespace Brimeto.OBVANEX.FieldApp.Tasks { }
namespace Brimeto.OBVANEX.FieldApp.Views { }
namespace Brimeto.OBVANEX.GenericUtility { }
namespace Brimeto.OBVANEX.Welcome { }
namespace GalaSoft.MvvmLight.CollectionHelpers { }
namespace AtlasCore { }
namespace CommonCore.ExtensionMethods { }
