// Stand-in for Resco.UIElements.UICheckBox and UIRadioButton: a box or circle glyph with text beside it.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Resco.Drawing;

namespace Resco.UIElements
{
    public abstract class UICheckControl : UIControl
    {
        private const int GlyphSize = 16;
        private const int GlyphGap = 5;
        private bool _checked;

        protected UICheckControl()
        {
            AutoSize = true;
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; Invalidate(); }
        }

        public bool WordWrap { get; set; }

        internal abstract Image GlyphImage { get; }
        internal abstract Image UncheckedGlyphImage { get; }

        internal override Size MeasureContent()
        {
            Image glyph = GlyphImage;
            Size text = MeasureText(Text, Font, 0);
            return new Size(glyph.Width + GlyphGap + text.Width, Math.Max(glyph.Height, text.Height));
        }

        protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
            base.OnPaint(e, rect);
            Image glyph = _checked ? GlyphImage : UncheckedGlyphImage;
            e.Graphics.DrawImage(glyph, rect.X, rect.Y + (rect.Height - glyph.Height) / 2, glyph.Width, glyph.Height);
            var textRect = new Rectangle(rect.X + glyph.Width + GlyphGap, rect.Y, Math.Max(0, rect.Width - glyph.Width - GlyphGap), rect.Height);
            using (var brush = new SolidBrush(Enabled ? ForeColor : Color.Gray))
            using (var format = CreateFormat(Alignment.MiddleLeft, WordWrap))
                e.Graphics.DrawString(Text, Font, brush, textRect, format);
        }

        internal static Bitmap DrawGlyph(bool round, bool isChecked)
        {
            var bitmap = new Bitmap(GlyphSize, GlyphSize);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                var r = new Rectangle(1, 1, GlyphSize - 3, GlyphSize - 3);
                if (round)
                {
                    g.FillEllipse(Brushes.White, r);
                    g.DrawEllipse(Pens.DimGray, r);
                    if (isChecked)
                        g.FillEllipse(Brushes.Black, 5, 5, GlyphSize - 10, GlyphSize - 10);
                }
                else
                {
                    g.FillRectangle(Brushes.White, r);
                    g.DrawRectangle(Pens.DimGray, r);
                    if (isChecked)
                    {
                        using (var pen = new Pen(Color.Black, 2))
                            g.DrawLines(pen, new[] { new Point(4, 8), new Point(7, 11), new Point(12, 4) });
                    }
                }
            }
            return bitmap;
        }
    }

    /// <summary>
    /// A tap raises Click and then toggles Checked.
    /// </summary>
    public class UICheckBox : UICheckControl
    {
        private static readonly Image s_unchecked = DrawGlyph(false, false);

        public Image CheckedBoxImage { get; set; } = DrawGlyph(false, true);

        internal override Image GlyphImage { get { return CheckedBoxImage; } }
        internal override Image UncheckedGlyphImage { get { return s_unchecked; } }

        protected override void OnClick(UIMouseEventArgs e)
        {
            base.OnClick(e);
            Checked = !Checked;
        }
    }

    /// <summary>
    /// A tap raises Click and then sets Checked; unchecking the others is left to the caller.
    /// </summary>
    public class UIRadioButton : UICheckControl
    {
        private static readonly Image s_unchecked = DrawGlyph(true, false);

        public Image CheckedButtonImage { get; set; } = DrawGlyph(true, true);

        internal override Image GlyphImage { get { return CheckedButtonImage; } }
        internal override Image UncheckedGlyphImage { get { return s_unchecked; } }

        protected override void OnClick(UIMouseEventArgs e)
        {
            base.OnClick(e);
            Checked = true;
        }
    }
}
