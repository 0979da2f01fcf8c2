/*
 * Lists RTX service kinds, with None through FieldPoint valued 0 to 7 in order.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum RTXType
    {
        RTXType_None,
        RTXType_GVBS,
        RTXType_xFill,
        RTXType_CenterPointFastInit,
        RTXType_CenterPoint,
        RTXType_RangePoint,
        RTXType_ViewPoint,
        RTXType_FieldPoint,
        /// <summary>
        /// Unknown is pinned at 255, so adding members above it leaves its value unchanged.
        /// </summary>
        RTXType_Unknown = 255

    }
}
