// Stand-in for Resco.UIElements.UIElement: a windowless element that its panel lays out, paints and hit-tests.
using System;
using System.Drawing;
using Resco.UIElements.Controls;

namespace Resco.UIElements
{
    public class UIElement : IDisposable
    {
        private ElementLayout _layout = new ElementLayout(HAlignment.Left, VAlignment.Top, 0, 0, 0, 0, 0, 0);
        private bool _visible = true;
        private bool _enabled = true;
        private bool _autoSize;
        private int _suspendCount;

        /// <summary>
        /// Position and size in the content of the parent panel, as last laid out.
        /// </summary>
        internal Rectangle Bounds;
        internal int GridColumn, GridRow;
        internal bool IsPressed;

        public string Name { get; set; }
        public object Tag { get; set; }
        public int TabIndex { get; set; }
        public bool TabStop { get; set; } = true;
        public bool IsHitTestVisible { get; set; } = true;
        public bool IsFocusable { get; set; } = true;
        public UIPanel Parent { get; internal set; }

        public event UIMouseEventHandler Click;
        public event UIMouseEventHandler MouseDown;
        public event UIMouseEventHandler MouseUp;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                if (!value && Focused)
                    Host.SetFocusedElement(null);
                LayoutParent();
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (!value && Focused)
                    Host.SetFocusedElement(null);
                Invalidate();
            }
        }

        public bool AutoSize
        {
            get { return _autoSize; }
            set
            {
                _autoSize = value;
                SizeChanged();
            }
        }

        public ElementLayout Layout
        {
            get { return _layout; }
            set
            {
                _layout = value;
                Bounds = new Rectangle(value.Location, AutoSize ? MeasureContent() : value.Size);
                LayoutParent();
            }
        }

        public HAlignment HorizontalAlignment
        {
            get { return _layout.HorizontalAlignment; }
            set { _layout.HorizontalAlignment = value; LayoutParent(); }
        }

        public VAlignment VerticalAlignment
        {
            get { return _layout.VerticalAlignment; }
            set { _layout.VerticalAlignment = value; LayoutParent(); }
        }

        public Thickness Margin
        {
            get { return _layout.Margin; }
            set { _layout.Margin = value; LayoutParent(); }
        }

        /// <summary>
        /// Position in the parent's content; setting it sets the left and top margin.
        /// </summary>
        public Point Location
        {
            get { return Bounds.Location; }
            set
            {
                _layout.Location = value;
                Bounds.Location = value;
                LayoutParent();
            }
        }

        public Point ActualLocation
        {
            get { return Bounds.Location; }
        }

        public Size Size
        {
            get { return Bounds.Size; }
            set
            {
                _layout.Size = value;
                Bounds.Size = value;
                LayoutParent();
                if (this is UIPanel)
                    ((UIPanel)this).PerformLayout();
            }
        }

        public int Width
        {
            get { return Bounds.Width; }
            set { Size = new Size(value, Bounds.Height); }
        }

        public int Height
        {
            get { return Bounds.Height; }
            set { Size = new Size(Bounds.Width, value); }
        }

        /// <summary>
        /// The size the element asks its panel for: its content's size when AutoSize is on.
        /// </summary>
        public Size DesiredSize
        {
            get { return AutoSize ? MeasureContent() : _layout.Size; }
        }

        public bool Focused
        {
            get { return Host != null && Host.FocusedElement == this; }
        }

        internal bool CanFocus
        {
            get { return IsFocusable && Enabled && IsShown; }
        }

        /// <summary>
        /// Visible itself and inside every parent (including the page a page panel shows).
        /// </summary>
        internal bool IsShown
        {
            get
            {
                for (UIElement e = this; e != null; e = e.Parent)
                {
                    if (!e.Visible || (e.Parent != null && !e.Parent.IsChildShown(e)))
                        return false;
                }
                return true;
            }
        }

        internal UIElementPanelControl Host
        {
            get
            {
                UIElement e = this;
                while (e.Parent != null)
                    e = e.Parent;
                var panel = e as UIPanel;
                return panel != null ? panel.HostControl : null;
            }
        }

        /// <summary>
        /// Top-left corner in the coordinates of the hosting control.
        /// </summary>
        internal Point HostLocation
        {
            get
            {
                if (Parent == null)
                    return Bounds.Location;
                Point p = Parent.HostLocation;
                Point s = Parent.ScrollPosition;
                return new Point(p.X + Bounds.X - s.X, p.Y + Bounds.Y - s.Y);
            }
        }

        public void Focus()
        {
            if (CanFocus && Host != null)
                Host.SetFocusedElement(this);
        }

        public void Invalidate()
        {
            var host = Host;
            if (host != null)
                host.Invalidate();
        }

        public void Refresh()
        {
            var host = Host;
            if (host != null)
            {
                host.Invalidate();
                host.Update();
            }
        }

        public virtual void UpdateLayout()
        {
            LayoutParent();
        }

        public virtual void SuspendLayout()
        {
            _suspendCount++;
        }

        public virtual void ResumeLayout()
        {
            if (_suspendCount > 0)
                _suspendCount--;
            if (_suspendCount == 0)
                UpdateLayout();
        }

        internal bool LayoutSuspended
        {
            get { return _suspendCount > 0; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Focused)
                Host.SetFocusedElement(null);
        }

        /// <summary>
        /// The natural size of the content, used when AutoSize is on.
        /// </summary>
        internal virtual Size MeasureContent()
        {
            return _layout.Size;
        }

        /// <summary>
        /// Called when something that decides the content's size changed.
        /// </summary>
        internal void SizeChanged()
        {
            if (AutoSize)
            {
                Bounds.Size = MeasureContent();
                LayoutParent();
            }
            Invalidate();
        }

        internal void LayoutParent()
        {
            if (Parent != null)
                Parent.PerformLayout();
            else
                Invalidate();
        }

        /// <summary>
        /// Places the element in the slot its panel gives it, following its alignment and margin.
        /// </summary>
        internal void Arrange(Rectangle slot)
        {
            Size desired = DesiredSize;
            Thickness m = _layout.Margin;
            int w = desired.Width, h = desired.Height, x, y;
            switch (_layout.HorizontalAlignment)
            {
                case HAlignment.Stretch:
                case HAlignment.Fill:
                    w = slot.Width - m.Left - m.Right;
                    x = slot.X + m.Left;
                    break;
                case HAlignment.Right:
                    x = slot.Right - m.Right - w;
                    break;
                case HAlignment.Center:
                    x = slot.X + m.Left + (slot.Width - m.Left - m.Right - w) / 2;
                    break;
                default:
                    x = slot.X + m.Left;
                    break;
            }
            switch (_layout.VerticalAlignment)
            {
                case VAlignment.Stretch:
                case VAlignment.Fill:
                    h = slot.Height - m.Top - m.Bottom;
                    y = slot.Y + m.Top;
                    break;
                case VAlignment.Bottom:
                    y = slot.Bottom - m.Bottom - h;
                    break;
                case VAlignment.Center:
                case VAlignment.Middle:
                    y = slot.Y + m.Top + (slot.Height - m.Top - m.Bottom - h) / 2;
                    break;
                default:
                    y = slot.Y + m.Top;
                    break;
            }
            Bounds = new Rectangle(x, y, Math.Max(0, w), Math.Max(0, h));
            var panel = this as UIPanel;
            if (panel != null)
                panel.ArrangeChildren();
        }

        internal virtual void Paint(Graphics g, Point origin)
        {
            var rect = new Rectangle(origin.X + Bounds.X, origin.Y + Bounds.Y, Bounds.Width, Bounds.Height);
            if (rect.IntersectsWith(Rectangle.Ceiling(g.ClipBounds)))
                OnPaint(new UIPaintEventArgs(g), rect);
        }

        /// <summary>
        /// The element under the point (given in the parent's content), or null.
        /// </summary>
        internal virtual UIElement HitTest(Point p)
        {
            if (!Visible || !Enabled || !IsHitTestVisible || !Bounds.Contains(p))
                return null;
            return this;
        }

        internal void RaiseMouseDown(UIMouseEventArgs e) { OnMouseDown(e); }
        internal void RaiseMouseUp(UIMouseEventArgs e) { OnMouseUp(e); }
        internal void RaiseClick(UIMouseEventArgs e) { OnClick(e); }
        internal void RaiseGotFocus() { OnGotFocus(); }
        internal void RaiseLostFocus() { OnLostFocus(); }

        protected virtual void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
        }

        protected virtual void OnMouseDown(UIMouseEventArgs e)
        {
            if (MouseDown != null)
                MouseDown(this, e);
        }

        protected virtual void OnMouseUp(UIMouseEventArgs e)
        {
            if (MouseUp != null)
                MouseUp(this, e);
        }

        protected virtual void OnClick(UIMouseEventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }

        protected virtual void OnGotFocus()
        {
            if (GotFocus != null)
                GotFocus(this, EventArgs.Empty);
        }

        protected virtual void OnLostFocus()
        {
            if (LostFocus != null)
                LostFocus(this, EventArgs.Empty);
        }
    }
}
