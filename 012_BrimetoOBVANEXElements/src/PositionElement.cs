/*
 * Element with an empty caption and no members of its own.
 */
namespace Brimeto.OBVANEX.Elements
{
    public class PositionElement : Element
    {
        public PositionElement() : base("")
        {
        }
    }
}
