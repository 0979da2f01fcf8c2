/*
 * Declares an entry element type that adds no members of its own.
 */
namespace Brimeto.OBVANEX.Elements {
    public class NumericElement : EntryElement {
    }
}
