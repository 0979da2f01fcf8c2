namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The type of an attribute's value, as it is edited and as it is stored.
    /// </summary>
    public enum AttributeType
    {
        String,
        Integer,
        Long,
        Short,
        Byte,
        SmallInteger,
        Float,
        Double,
        Decimal,
        Boolean,
        Date,
        DateTime,
        Blob,
        Signature
    }
}
