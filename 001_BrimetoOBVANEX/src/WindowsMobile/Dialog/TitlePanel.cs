using System;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Dialog.WindowsMobile;

namespace Brimeto.OBVANEX.WindowsMobile.Dialog
{
    /// <summary>
    /// Title bar of a pop-up dialog: the title on the left and a cancel cross on the right, which
    /// calls the cancel action when tapped.
    /// </summary>
    public class TitlePanel : Control
    {
        private readonly Action _onCancel;

        public TitlePanel(string title, Action onCancel)
        {
            _onCancel = onCancel;
            Text = title;
            Font = DialogLayout.MediumBoldFont;
            BackColor = ColorScheme.ActionBarBackground;
            ForeColor = ColorScheme.ActionBarTitle;
            Height = PanelHeight;
        }

        public int PanelHeight
        {
            get { return Display.ScaleY(30); }
        }

        /// <summary>
        /// Places the panel with its top left corner at the location, as wide as the dialog.
        /// </summary>
        public void LayoutControls(Point location, int width)
        {
            Bounds = new Rectangle(location, new Size(width, PanelHeight));
            Invalidate();
        }

        private Rectangle CancelBounds
        {
            get { return new Rectangle(Width - Height, 0, Height, Height); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int margin = Display.ScaleX(DialogLayout.DefaultMargin);
            using (Brush brush = new SolidBrush(ForeColor))
            using (StringFormat format = new StringFormat { LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap, Trimming = StringTrimming.EllipsisCharacter })
                e.Graphics.DrawString(Text, Font, brush, new RectangleF(margin, 0, CancelBounds.Left - margin, Height), format);
            Rectangle cross = CancelBounds;
            cross.Inflate(-Height / 3, -Height / 3);
            using (Pen pen = new Pen(ForeColor, Display.ScaleX(2)))
            {
                e.Graphics.DrawLine(pen, cross.Left, cross.Top, cross.Right, cross.Bottom);
                e.Graphics.DrawLine(pen, cross.Left, cross.Bottom, cross.Right, cross.Top);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (CancelBounds.Contains(e.Location) && _onCancel != null)
                _onCancel();
        }
    }
}
