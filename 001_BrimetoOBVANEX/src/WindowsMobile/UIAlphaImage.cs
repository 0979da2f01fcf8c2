/*
 * Wraps one AlphaImage as a UI element. Setting a different image invalidates the element, and
 * each paint draws the image into the given rectangle after the base paint.
 */
using System.Drawing;
using System.Windows.Forms;
using Resco.UIElements;

using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.WindowsMobile
{
	public class UIAlphaImage : UIElement
	{
		private AlphaImage _alphaImage;

		public UIAlphaImage()
		{
		}

		public AlphaImage AlphaImage
		{
			get
			{
				return _alphaImage;
			}
			set
			{
				if ( _alphaImage != value)
				{
					_alphaImage = value;
					Invalidate();
				}
			}
		}

		protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
		{
 			base.OnPaint (e, rect);

			if (_alphaImage != null)
			{
				_alphaImage.Draw(e.Graphics, rect);
			}
		}
	}
}
