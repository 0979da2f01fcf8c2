/*
 * Shows a single bitmap as a read-only, caption-less dialog element. The content panel's height is
 * set so it keeps the bitmap's aspect ratio at the panel's width.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Resco.UIElements;
using Brimeto.BRANELOR.Utilities;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class IconHdrElement : Element
    {
        private UIImage _pictureimg;
        private Bitmap _pictureBitmap;

        //--------------------------------------------
        // Construction
        public IconHdrElement(Bitmap iconbmp)
            : base("")
        {
            _pictureBitmap = iconbmp;
            this.ReadOnly = true;
        }

        //--------------------------------------------
        // Event Handlers
        private void IconHdrElement_Click(object sender, EventArgs e)
        {
        }

        //--------------------------------------------
        // Operations
        protected override void CreateElementContent(UIPanel contentPanel)
        {
            try
            {
                _pictureimg = AddImageToPanel(contentPanel, _pictureBitmap);
                // Example: a 200x50 bitmap in a 240-wide panel gives a ratio of 1.2 and a panel
                // height of 60. The image itself is added at its own size. Any exception here is
                // logged rather than thrown.
                double ratio = (double)contentPanel.Width / _pictureBitmap.Width;
                contentPanel.Height = (int)(_pictureBitmap.Height * ratio);
            }
            catch (Exception ex)
            {
                Log.Instance.Fatal(ex.Message, ex);
            }
        }

        protected UIImage AddImageToPanel(UIPanel panel, Image img)
        {
            int xOffset = 4;
            UIImage uiImage = new UIImage();
            uiImage.AutoSize = true;
            uiImage.Image = img;
            // White pixels are drawn transparent. The image ignores hit testing, so taps go to the
            // panel beneath it.
            uiImage.ImageTransparentColor = Color.White;
            uiImage.Location = new Point(xOffset, 2);
            uiImage.IsHitTestVisible = false;
            panel.Children.Add(uiImage);
            return uiImage;
        }
    }
}
