// Stand-in for the MvvmCross view-model and Windows Mobile view interfaces.
namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
    }
}

namespace Cirrious.MvvmCross.WindowsMobile.Views
{
    using Cirrious.MvvmCross.ViewModels;

    public interface IMvxWindowsMobileView
    {
        IMvxViewModel ViewModel { get; set; }
        object DataContext { get; set; }
    }
}

namespace Cirrious.MvvmCross.Views
{
    internal static class NamespacePlaceholder { }
}

namespace Cirrious.CrossCore.Core
{
    internal static class NamespacePlaceholder { }
}
