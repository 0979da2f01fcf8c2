// Stand-in for Resco.UIElements.UILabel and UILinkLabel: text drawn in the element's rectangle.
using System.Drawing;
using Resco.Drawing;

namespace Resco.UIElements
{
    public class UILabel : UIControl
    {
        private Alignment _textAlignment = Alignment.MiddleLeft;

        public UILabel()
        {
            AutoSize = true;
            BorderThickness = 0;
        }

        public Alignment TextAlignment
        {
            get { return _textAlignment; }
            set { _textAlignment = value; Invalidate(); }
        }

        /// <summary>
        /// Whether text wider than the label goes on to further lines; an auto-sized label keeps one line.
        /// </summary>
        internal virtual bool WrapsText
        {
            get { return !AutoSize; }
        }

        internal override Size MeasureContent()
        {
            return MeasureText(Text, Font, 0);
        }

        protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
            base.OnPaint(e, rect);
            Color color = Enabled ? ForeColor : Color.Gray;
            if (color.A == 0 || string.IsNullOrEmpty(Text))
                return;
            using (var brush = new SolidBrush(color))
            using (var format = CreateFormat(_textAlignment, WrapsText))
            using (var font = TextFont())
                e.Graphics.DrawString(Text, font ?? Font, brush, rect, format);
        }

        /// <summary>
        /// A font to draw the text with instead of Font, or null.
        /// </summary>
        internal virtual Font TextFont()
        {
            return null;
        }
    }

    /// <summary>
    /// A label drawn underlined, as a link.
    /// </summary>
    public class UILinkLabel : UILabel
    {
        public UILinkLabel()
        {
            ForeColor = Color.Blue;
        }

        public bool WordWrap { get; set; }

        internal override bool WrapsText
        {
            get { return WordWrap; }
        }

        internal override Font TextFont()
        {
            return new Font(Font, Font.Style | FontStyle.Underline);
        }
    }
}
