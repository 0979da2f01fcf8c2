/*
 * Element subclass that only passes its caption to the base constructor.
 */
using System.Windows.Forms;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class TimeElement : Element
    {
        public TimeElement(string caption) : base(caption)
        {
        }
    }
}
