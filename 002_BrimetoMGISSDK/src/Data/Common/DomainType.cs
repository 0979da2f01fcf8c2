/*
 * Each Domain subclass reports its kind through one of these members.
 */
namespace Brimeto.MGISSDK.Data.Common
{
    public enum DomainType
    {
        Range,
        CodedValue,
        ValueList
    }
}
