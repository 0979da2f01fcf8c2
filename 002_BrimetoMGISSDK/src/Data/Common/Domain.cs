namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The values an attribute may take.
    /// </summary>
    public abstract class Domain
    {
        public abstract DomainType DomainType { get; }
    }
}
