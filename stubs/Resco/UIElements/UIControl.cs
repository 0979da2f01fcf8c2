// Stand-in for Resco.UIElements.UIControl: an element with font, colours, text, background and border.
using System;
using System.Drawing;
using Resco.Drawing;

namespace Resco.UIElements
{
    public class UIControl : UIElement
    {
        private static readonly Font s_defaultFont = new Font("Tahoma", 9f, FontStyle.Regular);
        private static Graphics s_measureGraphics;

        private Font _font = s_defaultFont;
        private Color _foreColor = Color.Black;
        private Color _backColor = Color.Transparent;
        private Color _borderColor = Color.Gray;
        private int _borderThickness;
        private string _text = string.Empty;
        private Image _backgroundImage;
        private GradientColor _backgroundGradient;

        public Font Font
        {
            get { return _font; }
            set { _font = value ?? s_defaultFont; SizeChanged(); }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; Invalidate(); }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        public int BorderThickness
        {
            get { return _borderThickness; }
            set { _borderThickness = value; Invalidate(); }
        }

        public virtual string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; SizeChanged(); }
        }

        public Image BackgroundImage
        {
            get { return _backgroundImage; }
            set { _backgroundImage = value; Invalidate(); }
        }

        public GradientColor BackgroundGradient
        {
            get { return _backgroundGradient; }
            set { _backgroundGradient = value; Invalidate(); }
        }

        public ImageLayout BackgroundImageLayout { get; set; }

        /// <summary>
        /// A Graphics for measuring text when no control is at hand.
        /// </summary>
        internal static Graphics MeasureGraphics
        {
            get
            {
                if (s_measureGraphics == null)
                    s_measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
                return s_measureGraphics;
            }
        }

        internal static Size MeasureText(string text, Font font, int wrapWidth)
        {
            if (string.IsNullOrEmpty(text))
                return new Size(0, (int)Math.Ceiling(font.GetHeight(MeasureGraphics)));
            SizeF size = wrapWidth > 0 ? MeasureGraphics.MeasureString(text, font, wrapWidth) : MeasureGraphics.MeasureString(text, font);
            return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
        }

        protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
            base.OnPaint(e, rect);
            PaintBackground(e.Graphics, rect, BackColor, BorderColor, BorderThickness);
        }

        internal void PaintBackground(Graphics g, Rectangle rect, Color backColor, Color borderColor, int borderThickness)
        {
            if (backColor.A > 0)
            {
                using (var brush = new SolidBrush(backColor))
                    g.FillRectangle(brush, rect);
            }
            if (_backgroundGradient != null)
                _backgroundGradient.DrawGradient(g, rect);
            if (_backgroundImage != null)
                g.DrawImage(_backgroundImage, rect);
            if (borderThickness > 0 && borderColor.A > 0)
            {
                using (var pen = new Pen(borderColor, borderThickness))
                {
                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                }
            }
        }

        internal static StringFormat CreateFormat(Alignment alignment, bool wrap)
        {
            var format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            format.Alignment = alignment == Alignment.MiddleLeft ? StringAlignment.Near : StringAlignment.Center;
            if (!wrap)
                format.FormatFlags |= StringFormatFlags.NoWrap;
            format.Trimming = StringTrimming.None;
            return format;
        }
    }
}
