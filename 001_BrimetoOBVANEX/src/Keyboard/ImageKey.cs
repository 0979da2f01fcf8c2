/*
 * A key that draws a bitmap centred on the standard key face, switching to a second bitmap while
 * Pressed.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Keyboard
{
    class ImageKey : Key
    {
        public Image KeyImage
        {
            get;
            private set;
        }

        public Image KeyImagePressed
        {
            get;
            private set;
        }

        public ImageKey(Keyboard keyboard, Rectangle rect, byte keyCode, Image image, Image imagePressed)
        {
            Keyboard = keyboard;
            KeyRect = rect;
            KeyCode = keyCode;
            KeyImage = image;
            KeyImagePressed = imagePressed;
            KeyColorScheme = new FormButtonScheme();
        }

        #region drawing functions

        public override void Draw(System.Drawing.Graphics g, bool shiftKeyDown)
        {
            base.Draw(g, shiftKeyDown);
            DrawKeyImage(g);
        }

        private void DrawKeyImage(System.Drawing.Graphics g)
        {
            Image img = (Pressed) ? KeyImagePressed : KeyImage;

            ImageAttributes ia = new ImageAttributes();
            // Magenta pixels in either bitmap are drawn transparent, so the key face shows
            // through.
            ia.SetColorKey(Color.Magenta, Color.Magenta);

            Rectangle rect = new Rectangle();
            // Centres the image on the key: a 34-wide key with a 20-wide bitmap gives an offset of
            // (34 − 20) / 2 = 7.
            rect.X = KeyRect.X + (KeyRect.Width - img.Width) / 2;
            rect.Y = KeyRect.Y + (KeyRect.Height - img.Height) / 2;
            rect.Width = img.Width;
            rect.Height = img.Height;
            g.DrawImage(img, rect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ia);
        }
        #endregion
    }
}
