namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// How a map layer's features are drawn.
    /// </summary>
    public abstract class Symbol
    {
        public abstract SymbolType SymbolType { get; }
    }
}
