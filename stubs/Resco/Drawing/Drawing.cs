// Stand-in for Resco.Drawing: gradient fills, text alignment and wrapped text measuring.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Resco.Drawing
{
    public enum FillDirection
    {
        Horizontal,
        Vertical,
        DownwardDiagonal
    }

    public enum Alignment
    {
        CenterMiddle,
        MiddleCenter,
        MiddleLeft
    }

    /// <summary>
    /// A fill from StartColor to MiddleColor1 over the first part and from MiddleColor2 to EndColor
    /// over the last part; the two ints are where (in percent) the first part ends and the last begins.
    /// </summary>
    public class GradientColor
    {
        public GradientColor(Color startColor, Color endColor, FillDirection fillDirection)
            : this(startColor, startColor, endColor, endColor, 0, 0, fillDirection)
        {
        }

        public GradientColor(Color startColor, Color middleColor1, Color middleColor2, Color endColor,
            int startPercent, int endPercent, FillDirection fillDirection)
        {
            StartColor = startColor;
            MiddleColor1 = middleColor1;
            MiddleColor2 = middleColor2;
            EndColor = endColor;
            StartPercent = startPercent;
            EndPercent = endPercent;
            FillDirection = fillDirection;
        }

        public Color StartColor { get; set; }
        public Color MiddleColor1 { get; set; }
        public Color MiddleColor2 { get; set; }
        public Color EndColor { get; set; }
        public int StartPercent { get; set; }
        public int EndPercent { get; set; }
        public FillDirection FillDirection { get; set; }

        public void DrawGradient(Graphics g, Rectangle rect)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            bool vertical = FillDirection == FillDirection.Vertical;
            float angle = vertical ? 90f : (FillDirection == FillDirection.Horizontal ? 0f : 45f);
            using (var brush = new LinearGradientBrush(rect, StartColor, EndColor, angle))
            {
                if (StartPercent > 0 || EndPercent > 0)
                {
                    var blend = new ColorBlend(4);
                    blend.Colors = new[] { StartColor, MiddleColor1, MiddleColor2, EndColor };
                    blend.Positions = new[] { 0f, StartPercent / 100f, EndPercent / 100f, 1f };
                    brush.InterpolationColors = blend;
                }
                g.FillRectangle(brush, rect);
            }
        }
    }

    public static class GraphicsEx
    {
        /// <summary>
        /// Size of the text wrapped at the given width, rounded up to whole pixels.
        /// </summary>
        public static Size MeasureString(Graphics g, string text, Font font, int width)
        {
            SizeF size = g.MeasureString(text ?? string.Empty, font, System.Math.Max(1, width));
            return new Size((int)System.Math.Ceiling(size.Width), (int)System.Math.Ceiling(size.Height));
        }
    }
}
