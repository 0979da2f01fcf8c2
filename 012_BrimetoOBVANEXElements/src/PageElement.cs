/*
 * Element for a page, where a null or empty caption becomes an asterisk.
 */
namespace Brimeto.OBVANEX.Elements
{
    public class PageElement : Element
    {
		public PageElement(string caption) : base(caption)
		{
			if (string.IsNullOrEmpty(caption))
            {
				Caption = "*";
            }
		}
    }
}
