/*
 * Gives a solution time type: Unknown (0), Collection (1) or PostProcessed (2).
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum SolutionTimeType
    {
        SolutionTimeType_Unknown,
        SolutionTimeType_Collection,
        SolutionTimeType_PostProcessed,

    }
}
