using System;

namespace Brimeto.MGISSDK.Data
{
    /// <summary>
    /// A coordinate system (datum) as the data exchange hands it on.
    /// </summary>
    [Serializable]
    public class DE_CoordinateSystem
    {
    }
}
