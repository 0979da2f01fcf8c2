// Stand-in for Resco.UIElements.UIButton and UIImage: a pressable button with text or image, and a plain image.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Resco.Drawing;

namespace Resco.UIElements
{
    /// <summary>
    /// The look of a button in one state; Color.Empty and -1 keep the normal look.
    /// </summary>
    public class UIButtonBackground
    {
        public Color BackColor { get; set; } = Color.Empty;
        public Color BorderColor { get; set; } = Color.Empty;
        public int BorderThickness { get; set; } = -1;
    }

    public class UIButton : UIControl
    {
        private Image _image;

        public UIButton()
        {
            BackColor = Color.Gainsboro;
            BorderThickness = 1;
            PressedContentOffset = 1;
            FocusedBackground = new UIButtonBackground();
            PressedBackground = new UIButtonBackground { BackColor = Color.DarkGray };
            DisabledBackground = new UIButtonBackground();
        }

        public UIButtonBackground FocusedBackground { get; private set; }
        public UIButtonBackground PressedBackground { get; private set; }
        public UIButtonBackground DisabledBackground { get; private set; }
        public int PressedContentOffset { get; set; }
        public int RoundedCornerRadius { get; set; }

        public Image Image
        {
            get { return _image; }
            set { _image = value; SizeChanged(); }
        }

        internal override Size MeasureContent()
        {
            Size text = MeasureText(Text, Font, 0);
            int pad = 2 * (Math.Max(0, BorderThickness) + 2);
            if (_image != null)
                text = new Size(Math.Max(text.Width, _image.Width), Math.Max(text.Height, _image.Height));
            return new Size(text.Width + pad, text.Height + pad);
        }

        protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
            UIButtonBackground state = !Enabled ? DisabledBackground : IsPressed ? PressedBackground : Focused ? FocusedBackground : null;
            Color back = state != null && state.BackColor != Color.Empty ? state.BackColor : BackColor;
            Color border = state != null && state.BorderColor != Color.Empty ? state.BorderColor : BorderColor;
            int thickness = state != null && state.BorderThickness >= 0 ? state.BorderThickness : BorderThickness;
            PaintBackground(e.Graphics, rect, back, border, thickness);

            if (IsPressed)
                rect.Offset(PressedContentOffset, PressedContentOffset);
            if (_image != null)
            {
                // Shrunk to fit, keeping its proportions, and centred.
                double scale = Math.Min(1.0, Math.Min((double)rect.Width / _image.Width, (double)rect.Height / _image.Height));
                int w = (int)(_image.Width * scale), h = (int)(_image.Height * scale);
                e.Graphics.DrawImage(_image, rect.X + (rect.Width - w) / 2, rect.Y + (rect.Height - h) / 2, w, h);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                using (var brush = new SolidBrush(Enabled ? ForeColor : Color.Gray))
                using (var format = CreateFormat(Alignment.MiddleCenter, false))
                    e.Graphics.DrawString(Text, Font, brush, rect, format);
            }
        }
    }

    public class UIImage : UIControl
    {
        private Image _image;
        private Color _transparentColor = Color.Empty;

        public Image Image
        {
            get { return _image; }
            set { _image = value; SizeChanged(); }
        }

        /// <summary>
        /// Pixels of this colour are not drawn.
        /// </summary>
        public Color ImageTransparentColor
        {
            get { return _transparentColor; }
            set { _transparentColor = value; Invalidate(); }
        }

        internal override Size MeasureContent()
        {
            return _image != null ? _image.Size : Size.Empty;
        }

        protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
            base.OnPaint(e, rect);
            if (_image == null)
                return;
            using (var attributes = new ImageAttributes())
            {
                if (_transparentColor != Color.Empty)
                    attributes.SetColorKey(_transparentColor, _transparentColor);
                e.Graphics.DrawImage(_image, rect, 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
