// Stand-in for Resco.UIElements.Controls.UIElementPanelControl: the WinForms control that hosts an element tree.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resco.Drawing;

namespace Resco.UIElements.Controls
{
    /// <summary>
    /// Lays out and paints its elements, sends them taps (a drag scrolls the panel under it
    /// instead), keeps the focused element and edits a focused UITextBox in a WinForms TextBox.
    /// </summary>
    public class UIElementPanelControl : Control
    {
        private const int DragThreshold = 8;

        private readonly UIPanel _root = new UIPanel();
        private UIElement _focused;
        private UIElement _down;
        private Point _downPoint;
        private GestureDirection _move;
        private UIPanel _scrollPanel;
        private Point _scrollStart;
        private TextBox _editor;
        private UITextBox _editing;

        public UIElementPanelControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            _root.HostControl = this;
            _root.Bounds = new Rectangle(Point.Empty, ClientSize);
        }

        public UIElementCollection Children
        {
            get { return _root.Children; }
        }

        public ScrollDirection AllowedScrollDirection
        {
            get { return _root.AllowedScrollDirection; }
            set { _root.AllowedScrollDirection = value; }
        }

        public GradientColor BackgroundGradient
        {
            get { return _root.BackgroundGradient; }
            set { _root.BackgroundGradient = value; }
        }

        public Color BorderColor
        {
            get { return _root.BorderColor; }
            set { _root.BorderColor = value; }
        }

        public int BorderThickness
        {
            get { return _root.BorderThickness; }
            set { _root.BorderThickness = value; }
        }

        public UIElement FocusedElement
        {
            get { return _focused; }
        }

        public void SuspendElementLayout()
        {
            _root.SuspendLayout();
        }

        public void ResumeElementLayout(bool performLayout)
        {
            _root.ResumeLayout();
        }

        internal void SetFocusedElement(UIElement element)
        {
            if (element == _focused)
                return;
            UIElement old = _focused;
            _focused = element;
            if (_editing != null)
            {
                UITextBox editing = _editing;
                _editing = null;
                editing.EndEdit();
                _editor.Visible = false;
            }
            if (element == null && ContainsFocus)
                Focus();
            if (old != null)
                old.RaiseLostFocus();
            var textBox = element as UITextBox;
            if (textBox != null && _focused == textBox)
                BeginEditing(textBox);
            else if (element != null && !Focused)
                Focus();
            if (element != null && _focused == element)
                element.RaiseGotFocus();
            Invalidate();
        }

        /// <summary>
        /// Focuses the next focusable element after (or before) the given one, in tree order.
        /// </summary>
        internal void SelectNextElement(UIElement from, bool forward)
        {
            var all = new List<UIElement>();
            Collect(_root, all);
            int index = all.IndexOf(from);
            for (int i = 1; i <= all.Count; i++)
            {
                UIElement next = all[((index + (forward ? i : -i)) % all.Count + all.Count) % all.Count];
                if (next != from && next.CanFocus && next.TabStop)
                {
                    next.Focus();
                    return;
                }
            }
        }

        private static void Collect(UIPanel panel, List<UIElement> all)
        {
            foreach (UIElement child in panel.Children)
            {
                all.Add(child);
                if (child is UIPanel)
                    Collect((UIPanel)child, all);
            }
        }

        private void BeginEditing(UITextBox textBox)
        {
            if (_editor == null)
            {
                _editor = new TextBox { BorderStyle = BorderStyle.None, Visible = false };
                _editor.KeyUp += (s, e) => { if (_editing != null) _editing.RaiseKeyUp(e); };
                _editor.KeyPress += (s, e) => { if (_editing != null) _editing.RaiseKeyPress(e); };
                _editor.LostFocus += editor_LostFocus;
                Controls.Add(_editor);
            }
            _editing = textBox;
            textBox.BeginEdit(_editor);
            PlaceEditor();
            _editor.Visible = true;
            _editor.Focus();
        }

        private void editor_LostFocus(object sender, EventArgs e)
        {
            // Focus went to another control or window: the text box is no longer being edited, at
            // once, so that a focus taken away and given back opens a new edit, and a button that
            // took the focus reads the value as the text box's LostFocus handlers leave it.
            if (_editing != null && !ContainsFocus && _focused == _editing)
                SetFocusedElement(null);
        }

        private void PlaceEditor()
        {
            if (_editing == null)
                return;
            if (!_editing.IsShown)
            {
                _editor.Visible = false;
                return;
            }
            Point p = _editing.HostLocation;
            int inset = Math.Max(1, _editing.BorderThickness + 1);
            _editor.Bounds = new Rectangle(p.X + inset, p.Y + inset,
                Math.Max(1, _editing.Width - 2 * inset), Math.Max(1, _editing.Height - 2 * inset));
            _editor.Visible = true;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _root.Bounds = new Rectangle(Point.Empty, ClientSize);
            _root.PerformLayout();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PlaceEditor();
            _root.Paint(e.Graphics, Point.Empty);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _downPoint = e.Location;
            _move = GestureDirection.None;
            _down = _root.HitTest(e.Location);
            _scrollPanel = null;
            for (UIElement el = _down; el != null; el = el.Parent)
            {
                var panel = el as UIPanel;
                if (panel != null && panel.MaxScroll != Size.Empty)
                {
                    _scrollPanel = panel;
                    _scrollStart = panel.ScrollPosition;
                    break;
                }
            }
            if (_down != null)
            {
                _down.IsPressed = true;
                _down.RaiseMouseDown(Args(_down, e.Location));
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button != MouseButtons.Left || _down == null && _scrollPanel == null)
                return;
            int dx = e.X - _downPoint.X, dy = e.Y - _downPoint.Y;
            if (_move == GestureDirection.None && (Math.Abs(dx) > DragThreshold || Math.Abs(dy) > DragThreshold))
            {
                _move = Math.Abs(dx) > Math.Abs(dy) ? GestureDirection.Horizontal : GestureDirection.Vertical;
                if (_down != null)
                    _down.IsPressed = false;
            }
            if (_move != GestureDirection.None && _scrollPanel != null)
                _scrollPanel.SetScrollPosition(new Point(_scrollStart.X - dx, _scrollStart.Y - dy), 0);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The press is over: let go of the pointer before the click handlers run, as the device
            // does, so that a handler that waits on another program's window leaves it the taps.
            Capture = false;
            UIElement down = _down;
            _down = null;
            _scrollPanel = null;
            if (down == null)
            {
                SetFocusedElement(null);
                return;
            }
            down.IsPressed = false;
            UIMouseEventArgs args = Args(down, e.Location);
            down.RaiseMouseUp(args);
            if (_move == GestureDirection.None && _root.HitTest(e.Location) == down)
            {
                if (down.CanFocus && down.TabStop)
                    down.Focus();
                else
                    SetFocusedElement(null);
                down.RaiseClick(args);
            }
            Invalidate();
        }

        private UIMouseEventArgs Args(UIElement element, Point point)
        {
            return new UIMouseEventArgs(element) { HasTouchMove = _move, HostPoint = point };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _editing != null)
            {
                _editing.EndEdit();
                _editing = null;
            }
            base.Dispose(disposing);
        }
    }
}
