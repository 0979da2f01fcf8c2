namespace GNSSServer
{
    /// <summary>
    /// Releases the receiver's objects. Where the receiver library is managed code (Mono), its
    /// objects are not COM objects, which the runtime's Marshal refuses; only COM objects are
    /// handed on to it.
    /// </summary>
    internal static class Marshal
    {
        public static int ReleaseComObject(object o)
        {
            return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0;
        }

        public static int FinalReleaseComObject(object o)
        {
            return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.FinalReleaseComObject(o) : 0;
        }
    }
}

namespace GNSSServerProxy
{
    /// <summary>
    /// The same for GNSSObjectConverter, which lives in this namespace.
    /// </summary>
    internal static class Marshal
    {
        public static int FinalReleaseComObject(object o)
        {
            return GNSSServer.Marshal.FinalReleaseComObject(o);
        }
    }
}
