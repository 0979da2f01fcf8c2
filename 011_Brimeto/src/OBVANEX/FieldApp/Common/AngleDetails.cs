/*
 * Plain settings holders that pair a unit choice with a number of decimal places for distances and
 * areas; angles carry decimal places only.
 */
#region Using Directives

using Brimeto.MGISSDK;
using Brimeto.MGISSDK.Utilities;

#endregion

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class DistanceDetails
    {
        public DistanceUnits Units { get; set; }
        public int DecimalPlaces { get; set; }
    }

    public class AngleDetails
    {
        public int DecimalPlaces { get; set; }
    }

    public class AreaDetails
    {
        public AreaUnits Units { get; set; }
        public int DecimalPlaces { get; set; }
    }
}
