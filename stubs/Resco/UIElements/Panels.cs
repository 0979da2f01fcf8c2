// Stand-in for the Resco.UIElements panels: stack, page, grid and uniform grid layouts.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Resco.UIElements
{
    /// <summary>
    /// Stacks its visible children top to bottom, ChildrenSpacing.Height apart.
    /// </summary>
    public class UIStackPanel : UIPanel
    {
        private Size _childrenSpacing;

        public Size ChildrenSpacing
        {
            get { return _childrenSpacing; }
            set { _childrenSpacing = value; PerformLayout(); }
        }

        internal override void ArrangeChildren(Rectangle client)
        {
            int y = client.Y;
            foreach (UIElement child in Children)
            {
                if (!child.Visible)
                    continue;
                Thickness m = child.Margin;
                int height = m.Top + child.DesiredSize.Height + m.Bottom;
                child.Arrange(new Rectangle(client.X, y, client.Width, height));
                y += height + _childrenSpacing.Height;
            }
        }

        internal override Size MeasureContent()
        {
            int width = 0, height = 0, count = 0;
            foreach (UIElement child in Children)
            {
                if (!child.Visible)
                    continue;
                Size d = child.DesiredSize;
                Thickness m = child.Margin;
                width = Math.Max(width, m.Left + d.Width + m.Right);
                height += m.Top + d.Height + m.Bottom;
                count++;
            }
            if (count > 1)
                height += (count - 1) * _childrenSpacing.Height;
            return new Size(width + Padding.Left + Padding.Right, height + Padding.Top + Padding.Bottom);
        }
    }

    /// <summary>
    /// Shows one child (page) at a time, filling the panel.
    /// </summary>
    public class UIPagePanel : UIPanel
    {
        private int _selectedPageIndex;

        public event SelectedIndexChangedEventHandler SelectedPageIndexChanged;

        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set { ShowPage(value); }
        }

        public void ShowPage(int index)
        {
            if (index < 0 || index >= Children.Count || index == _selectedPageIndex)
                return;
            _selectedPageIndex = index;
            PerformLayout();
            if (SelectedPageIndexChanged != null)
                SelectedPageIndexChanged(this, new SelectedIndexChangedEventArgs(index));
        }

        internal override bool IsChildShown(UIElement child)
        {
            return Children.IndexOf(child) == _selectedPageIndex;
        }
    }

    public class GridLineCollection : List<GridLinePosition>
    {
    }

    /// <summary>
    /// Places each child in the cell it was added to. Pixels lines keep their size; Percent and
    /// Pixel lines share what is left in proportion to their values.
    /// </summary>
    public class UIGridPanel : UIPanel
    {
        public UIGridPanel()
        {
            Columns = new GridLineCollection();
            Rows = new GridLineCollection();
        }

        public GridLineCollection Columns { get; private set; }
        public GridLineCollection Rows { get; private set; }
        public ScrollBars ScrollBarsVisibility { get; set; }

        internal override void ArrangeChildren(Rectangle client)
        {
            int[] xs = Lines(Columns, client.X, client.Width);
            int[] ys = Lines(Rows, client.Y, client.Height);
            foreach (UIElement child in Children)
            {
                int c = Math.Min(child.GridColumn, xs.Length - 2);
                int r = Math.Min(child.GridRow, ys.Length - 2);
                child.Arrange(new Rectangle(xs[c], ys[r], xs[c + 1] - xs[c], ys[r + 1] - ys[r]));
            }
        }

        /// <summary>
        /// The start of every line and the end of the last one.
        /// </summary>
        private static int[] Lines(List<GridLinePosition> lines, int start, int length)
        {
            if (lines.Count == 0)
                return new[] { start, start + length };
            double pixels = 0, percent = 0;
            foreach (GridLinePosition line in lines)
            {
                if (!line.Visible)
                    continue;
                if (line.ValueType != GridLineValueType.Pixels)
                    percent += line.Value;
                else
                    pixels += line.Value;
            }
            double rest = Math.Max(0, length - pixels);
            var result = new int[lines.Count + 1];
            double position = start;
            result[0] = start;
            for (int i = 0; i < lines.Count; i++)
            {
                GridLinePosition line = lines[i];
                if (line.Visible)
                    position += line.ValueType != GridLineValueType.Pixels ? rest * line.Value / percent : line.Value;
                result[i + 1] = (int)Math.Round(position);
            }
            return result;
        }
    }

    /// <summary>
    /// Equal cells, filled row by row; each child fills its cell less CellPadding.
    /// </summary>
    public class UIUniformGrid : UIPanel
    {
        private int _rows = 1, _columns = 1;
        private Thickness _cellPadding;

        public int Rows
        {
            get { return _rows; }
            set { _rows = Math.Max(1, value); PerformLayout(); }
        }

        public int Columns
        {
            get { return _columns; }
            set { _columns = Math.Max(1, value); PerformLayout(); }
        }

        public Thickness CellPadding
        {
            get { return _cellPadding; }
            set { _cellPadding = value; PerformLayout(); }
        }

        internal override void ArrangeChildren(Rectangle client)
        {
            int cellWidth = client.Width / _columns, cellHeight = client.Height / _rows;
            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = Children[i];
                int x = client.X + (i % _columns) * cellWidth, y = client.Y + (i / _columns) * cellHeight;
                child.Bounds = new Rectangle(x + _cellPadding.Left, y + _cellPadding.Top,
                    Math.Max(0, cellWidth - _cellPadding.Left - _cellPadding.Right),
                    Math.Max(0, cellHeight - _cellPadding.Top - _cellPadding.Bottom));
                var panel = child as UIPanel;
                if (panel != null)
                    panel.ArrangeChildren();
            }
        }
    }
}
