// Stand-in for Resco.UIElements.UIPanel: an element holding child elements, laid out in its content and scrolled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Resco.UIElements.Controls;

namespace Resco.UIElements
{
    /// <summary>
    /// UIElementCollection keeps a panel's children in order. Insert first takes the element out of
    /// any former parent, then sets its Parent to the owning panel. RemoveAt clears the host's
    /// focus when the removed element itself is focused. Clear clears it when the focused element
    /// sits anywhere inside the panel. Every change asks the owner to lay out again. UIPanel
    /// arranges children inside its padded ClientArea. It paints them clipped to its bounds and
    /// shifted by the scroll position, and hit-tests them from last to first, so later children
    /// win. SetScrollPosition clamps to MaxScroll, which grants room only along the one
    /// AllowedScrollDirection, and each layout clamps again. PerformLayout does nothing while
    /// suspended or already arranging. An auto-sized panel whose measured size changed hands the
    /// work to its parent when it has one.
    /// </summary>
    public class UIElementCollection : IEnumerable<UIElement>
    {
        private readonly List<UIElement> _items = new List<UIElement>();
        private readonly UIPanel _owner;

        internal UIElementCollection(UIPanel owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public UIElement this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(UIElement element)
        {
            Insert(_items.Count, element);
        }

        /// <summary>
        /// Adds the element to a grid cell.
        /// </summary>
        public void Add(UIElement element, int column, int row)
        {
            element.GridColumn = column;
            element.GridRow = row;
            Add(element);
        }

        public void Insert(int index, UIElement element)
        {
            if (element.Parent != null)
                element.Parent.Children.Remove(element);
            _items.Insert(index, element);
            element.Parent = _owner;
            _owner.PerformLayout();
        }

        public bool Remove(UIElement element)
        {
            int index = _items.IndexOf(element);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            UIElement element = _items[index];
            if (element.Focused)
                element.Host.SetFocusedElement(null);
            _items.RemoveAt(index);
            element.Parent = null;
            _owner.PerformLayout();
        }

        public void Clear()
        {
            var host = _owner.Host;
            if (host != null && host.FocusedElement != null && _owner.Contains(host.FocusedElement))
                host.SetFocusedElement(null);
            foreach (UIElement element in _items)
                element.Parent = null;
            _items.Clear();
            _owner.PerformLayout();
        }

        public int IndexOf(UIElement element)
        {
            return _items.IndexOf(element);
        }

        public IEnumerator<UIElement> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    /// <summary>
    /// The size of a panel's scroll bar.
    /// </summary>
    public class UIScroller
    {
        public Size Size { get; set; }
    }

    public class UIPanel : UIControl
    {
        private Point _scrollPosition;
        private Thickness _padding;
        private bool _layingOut;

        internal UIElementPanelControl HostControl;

        public UIPanel()
        {
            Children = new UIElementCollection(this);
            EnableScroll = true;
            AllowedScrollDirection = ScrollDirection.Vertical;
            ScrollBarsMode = ScrollBarsMode.Vertical;
            HorizontalScroller = new UIScroller();
        }

        public UIElementCollection Children { get; private set; }
        public bool EnableScroll { get; set; }
        public ScrollDirection AllowedScrollDirection { get; set; }
        public ScrollBarsMode ScrollBarsMode { get; set; }
        public BounceMode BounceMode { get; set; }
        public int TouchScrollFriction { get; set; }
        public int TouchScrollSensitivity { get; set; }
        public UIScroller HorizontalScroller { get; private set; }

        public Thickness Padding
        {
            get { return _padding; }
            set { _padding = value; PerformLayout(); }
        }

        public Point ScrollPosition
        {
            get { return _scrollPosition; }
        }

        /// <summary>
        /// The size of the visible content area.
        /// </summary>
        public Size ContentSize
        {
            get { return ClientArea.Size; }
        }

        internal Rectangle ClientArea
        {
            get
            {
                return new Rectangle(_padding.Left, _padding.Top,
                    Math.Max(0, Width - _padding.Left - _padding.Right), Math.Max(0, Height - _padding.Top - _padding.Bottom));
            }
        }

        /// <summary>
        /// Scrolls to the position, kept within the content; the duration is not animated.
        /// </summary>
        public void SetScrollPosition(Point position, int duration)
        {
            Size max = MaxScroll;
            var p = new Point(Math.Max(0, Math.Min(position.X, max.Width)), Math.Max(0, Math.Min(position.Y, max.Height)));
            if (p != _scrollPosition)
            {
                _scrollPosition = p;
                Invalidate();
            }
        }

        /// <summary>
        /// Scrolls so the element, a child or a deeper descendant, is inside the visible area.
        /// </summary>
        public void EnsureVisible(UIElement element)
        {
            if (element == null)
                return;
            Rectangle r = element.Bounds;
            UIElement e = element;
            while (e.Parent != this)
            {
                if (e.Parent == null)
                    return;
                UIPanel p = e.Parent;
                r.Offset(p.Bounds.X - p.ScrollPosition.X, p.Bounds.Y - p.ScrollPosition.Y);
                e = p;
            }
            Rectangle view = ClientArea;
            Point s = _scrollPosition;
            int x = s.X, y = s.Y;
            if (r.Right - x > view.Right)
                x = r.Right - view.Right;
            if (r.Left - x < view.Left)
                x = r.Left - view.Left;
            if (r.Bottom - y > view.Bottom)
                y = r.Bottom - view.Bottom;
            if (r.Top - y < view.Top)
                y = r.Top - view.Top;
            SetScrollPosition(new Point(x, y), 0);
        }

        /// <summary>
        /// How far the content can scroll in each direction.
        /// </summary>
        internal Size MaxScroll
        {
            get
            {
                if (!EnableScroll)
                    return Size.Empty;
                Rectangle view = ClientArea;
                // Hidden children count too, so a child hidden for a moment (as when one is
                // swapped for another) does not pull the scroll position back.
                int right = 0, bottom = 0;
                foreach (UIElement child in Children)
                {
                    right = Math.Max(right, child.Bounds.Right + child.Margin.Right);
                    bottom = Math.Max(bottom, child.Bounds.Bottom + child.Margin.Bottom);
                }
                return new Size(
                    AllowedScrollDirection == ScrollDirection.Horisontal ? Math.Max(0, right - view.Right) : 0,
                    AllowedScrollDirection == ScrollDirection.Vertical ? Math.Max(0, bottom - view.Bottom) : 0);
            }
        }

        internal IEnumerable<UIElement> ShownChildren
        {
            get
            {
                foreach (UIElement child in Children)
                {
                    if (child.Visible && IsChildShown(child))
                        yield return child;
                }
            }
        }

        internal virtual bool IsChildShown(UIElement child)
        {
            return true;
        }

        internal bool Contains(UIElement element)
        {
            for (UIElement e = element; e != null; e = e.Parent)
            {
                if (e == this)
                    return true;
            }
            return false;
        }

        public override void UpdateLayout()
        {
            PerformLayout();
        }

        /// <summary>
        /// Lays the children out again (later if layout is suspended); an auto-sized panel whose
        /// size changes asks its own parent to lay out again.
        /// </summary>
        internal void PerformLayout()
        {
            if (LayoutSuspended || _layingOut)
                return;
            if (AutoSize)
            {
                Size size = MeasureContent();
                if (size != Bounds.Size)
                {
                    Bounds.Size = size;
                    if (Parent != null)
                    {
                        Parent.PerformLayout();
                        return;
                    }
                }
            }
            ArrangeChildren();
            Invalidate();
        }

        internal void ArrangeChildren()
        {
            _layingOut = true;
            try
            {
                ArrangeChildren(ClientArea);
            }
            finally
            {
                _layingOut = false;
            }
            SetScrollPosition(_scrollPosition, 0);
        }

        internal virtual void ArrangeChildren(Rectangle client)
        {
            foreach (UIElement child in Children)
                child.Arrange(client);
        }

        internal override Size MeasureContent()
        {
            int width = 0, height = 0;
            foreach (UIElement child in Children)
            {
                if (!child.Visible)
                    continue;
                Size d = child.DesiredSize;
                Thickness m = child.Margin;
                width = Math.Max(width, m.Left + d.Width + m.Right);
                height = Math.Max(height, m.Top + d.Height + m.Bottom);
            }
            return new Size(width + _padding.Left + _padding.Right, height + _padding.Top + _padding.Bottom);
        }

        internal override void Paint(Graphics g, Point origin)
        {
            var rect = new Rectangle(origin.X + Bounds.X, origin.Y + Bounds.Y, Bounds.Width, Bounds.Height);
            if (!rect.IntersectsWith(Rectangle.Ceiling(g.ClipBounds)))
                return;
            OnPaint(new UIPaintEventArgs(g), rect);
            var state = g.Save();
            g.SetClip(rect, System.Drawing.Drawing2D.CombineMode.Intersect);
            var childOrigin = new Point(rect.X - _scrollPosition.X, rect.Y - _scrollPosition.Y);
            foreach (UIElement child in ShownChildren)
                child.Paint(g, childOrigin);
            g.Restore(state);
        }

        internal override UIElement HitTest(Point p)
        {
            if (!Visible || !Enabled || !Bounds.Contains(p))
                return null;
            var local = new Point(p.X - Bounds.X + _scrollPosition.X, p.Y - Bounds.Y + _scrollPosition.Y);
            var shown = new List<UIElement>(ShownChildren);
            for (int i = shown.Count - 1; i >= 0; i--)
            {
                UIElement hit = shown[i].HitTest(local);
                if (hit != null)
                    return hit;
            }
            return IsHitTestVisible ? this : null;
        }
    }
}
