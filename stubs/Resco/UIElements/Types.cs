// Stand-in for the Resco.UIElements layout types: alignments, margins, element layouts, grid lines and event arguments.
using System;
using System.Drawing;

namespace Resco.UIElements
{
    public enum HAlignment { Left, Center, Right, Stretch, Fill }

    public enum VAlignment { Top, Center, Middle, Bottom, Stretch, Fill }

    public enum GridLineValueType { Percent, Pixel, Pixels }

    public enum ScrollDirection { None, Horisontal, Vertical }

    public enum ScrollBarsMode { None, Vertical, Hidden }

    public enum BounceMode { None, Disabled }

    public enum ImageLayout { Stretch }

    public enum GestureDirection { None, Horizontal, Vertical }

    public struct Thickness
    {
        public int Left, Top, Right, Bottom;

        public Thickness(int all) : this(all, all, all, all) { }

        public Thickness(int horizontal, int vertical) : this(horizontal, vertical, horizontal, vertical) { }

        public Thickness(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    /// <summary>
    /// Where an element sits in the slot its panel gives it: alignment, margin and size.
    /// </summary>
    public struct ElementLayout
    {
        public ElementLayout(int margin)
            : this(HAlignment.Stretch, VAlignment.Stretch, new Thickness(margin), Size.Empty)
        {
        }

        public ElementLayout(HAlignment horizontalAlignment, VAlignment verticalAlignment, Thickness margin, Size size)
        {
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
            Margin = margin;
            Size = size;
        }

        public ElementLayout(HAlignment horizontalAlignment, VAlignment verticalAlignment,
            int left, int top, int right, int bottom, int width, int height)
            : this(horizontalAlignment, verticalAlignment, new Thickness(left, top, right, bottom), new Size(width, height))
        {
        }

        public HAlignment HorizontalAlignment { get; set; }
        public VAlignment VerticalAlignment { get; set; }
        public Thickness Margin { get; set; }
        public Size Size { get; set; }

        /// <summary>
        /// The left and top margin.
        /// </summary>
        public Point Location
        {
            get { return new Point(Margin.Left, Margin.Top); }
            set { Margin = new Thickness(value.X, value.Y, Margin.Right, Margin.Bottom); }
        }
    }

    /// <summary>
    /// A grid column or row: a width in pixels or a share (percent) of the space the pixel lines leave.
    /// </summary>
    public class GridLinePosition
    {
        public GridLinePosition(double value, GridLineValueType valueType, bool visible)
        {
            Value = value;
            ValueType = valueType;
            Visible = visible;
        }

        public double Value { get; set; }
        public GridLineValueType ValueType { get; set; }
        public bool Visible { get; set; }
    }

    public class UIMouseEventArgs : EventArgs
    {
        public UIMouseEventArgs(UIElement element)
        {
            Element = element;
        }

        public UIElement Element { get; private set; }

        /// <summary>
        /// The direction the touch moved in before it was released, or None for a tap.
        /// </summary>
        public GestureDirection HasTouchMove { get; internal set; }

        /// <summary>
        /// Where the touch is, in the coordinates of the hosting control.
        /// </summary>
        internal Point HostPoint { get; set; }
    }

    public delegate void UIMouseEventHandler(object sender, UIMouseEventArgs e);

    public class UIPaintEventArgs : EventArgs
    {
        public UIPaintEventArgs(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }

    public class SelectedIndexChangedEventArgs : EventArgs
    {
        public SelectedIndexChangedEventArgs(int newIndex)
        {
            NewIndex = newIndex;
        }

        public int NewIndex { get; private set; }
    }

    public delegate void SelectedIndexChangedEventHandler(object sender, SelectedIndexChangedEventArgs e);
}
