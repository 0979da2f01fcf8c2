namespace Brimeto.OBVANEX.WindowsMobile.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("Brimeto.OBVANEX.WindowsMobile.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string NotApplicable
        {
            get { return ResourceManager.GetString("NotApplicable", Culture); }
        }

        internal static string OK
        {
            get { return ResourceManager.GetString("OK", Culture); }
        }

        internal static string Other
        {
            get { return ResourceManager.GetString("Other", Culture); }
        }

        internal static string PleaseSpecify
        {
            get { return ResourceManager.GetString("PleaseSpecify", Culture); }
        }

        internal static string SelectChoice
        {
            get { return ResourceManager.GetString("SelectChoice", Culture); }
        }
    }
}
