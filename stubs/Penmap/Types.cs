// Stand-in for Penmap's storage types (Brimeto.Penmap.Storage.Core.Types) and text prediction types namespace.
namespace Brimeto.Penmap.Storage.Core.Types
{
    /// <summary>
    /// What a dictionary field shows and saves for a chosen key.
    /// </summary>
    public enum ListExtDisplayValueType
    {
        SaveAndShowAll,
        SaveAndShowDescription,
        SaveAndShowValue,
    }

    public enum RelationshipType
    {
        OneToOne,
        OneToMany,
        ManyToOne,
        ManyToMany,
    }
}

namespace Brimeto.Penmap.TextPrediction.Types
{
    // Imported by EntryElement; none of its types are used there.
    internal static class Placeholder
    {
    }
}
