using System;

namespace Brimeto.MGISSDK.Data
{
    /// <summary>
    /// A field system configuration as the data exchange hands it on.
    /// </summary>
    [Serializable]
    public class DE_FieldSystemConfiguration
    {
    }
}
