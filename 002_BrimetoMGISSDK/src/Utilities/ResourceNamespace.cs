namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// The namespaces, inside an assembly's embedded resources, of the images for 96 DPI
    /// (QVGA) and 192 DPI (VGA) screens; see ResourceHelper.
    /// </summary>
    public static class ResourceNamespace
    {
        public const string Namespace_96DPI = "Resources._96DPI";
        public const string Namespace_192DPI = "Resources._192DPI";
    }
}
