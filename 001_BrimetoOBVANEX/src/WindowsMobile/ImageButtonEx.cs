using Brimeto.MGISSDK.Controls;

namespace Brimeto.OBVANEX.WindowsMobile
{
    /// <summary>
    /// The image button of the action bar.
    /// </summary>
    public class ImageButtonEx : ImageButton
    {
    }
}
