using System.Globalization;
using System.Threading;

namespace Brimeto.MGISSDK.Localization
{
    /// <summary>
    /// The culture the user interface is shown in.
    /// </summary>
    public static class LocalizationManager
    {
        public static CultureInfo CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set { Thread.CurrentThread.CurrentUICulture = value; }
        }
    }
}
