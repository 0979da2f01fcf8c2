/*
 * Paints the area behind a child control onto that control's graphics.
 */
namespace Brimeto.MGISSDK.Controls
{
	using System.Drawing;

	public interface ITransparentControlParent
	{
		void DrawControlBackground(Graphics g, Rectangle bounds);
	}
}
