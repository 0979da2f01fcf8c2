/*
 * Element subclass that only passes its caption to the base constructor.
 */
using System.Windows.Forms;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class RootElement : Element
    {
        public RootElement(string caption) : base(caption)
        {
        }
    }
}
