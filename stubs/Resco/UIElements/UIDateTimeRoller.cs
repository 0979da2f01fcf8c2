// Stand-in for Resco.UIElements.UIDateTimeRoller: day, month and year rollers; a tap above or below the middle row rolls one step.
using System;
using System.Drawing;
using System.Globalization;

namespace Resco.UIElements
{
    public class UIDateTimeRoller : UIControl
    {
        private const int Columns = 3;
        private DateTime _value = DateTime.Today;
        private int _pressedColumn = -1, _pressedStep;

        public UIDateTimeRoller()
        {
            Font = new Font("Tahoma", 12f, FontStyle.Regular);
            TitleFont = new Font("Tahoma", 9f, FontStyle.Regular);
            SelectedForeColor = Color.Black;
            DefaultValueColor = Color.Transparent;
        }

        public event EventHandler SelectionChanged;

        public DateTime Value
        {
            get { return _value; }
            set { _value = value; Invalidate(); }
        }

        /// <summary>
        /// Background of the selected (middle) row.
        /// </summary>
        public Color DefaultValueColor { get; set; }
        public Color SelectedForeColor { get; set; }
        public Font TitleFont { get; set; }

        /// <summary>
        /// The value one step on in a column (0 day, 1 month, 2 year); days and months wrap within
        /// their month and year, and the day is kept within the month.
        /// </summary>
        internal static DateTime Step(DateTime value, int column, int step)
        {
            int year = value.Year, month = value.Month, day = value.Day;
            switch (column)
            {
                case 0:
                    int days = DateTime.DaysInMonth(year, month);
                    day = (day - 1 + step + days) % days + 1;
                    break;
                case 1:
                    month = (month - 1 + step + 12) % 12 + 1;
                    break;
                default:
                    year = Math.Max(DateTime.MinValue.Year, Math.Min(DateTime.MaxValue.Year, year + step));
                    break;
            }
            day = Math.Min(day, DateTime.DaysInMonth(year, month));
            return new DateTime(year, month, day) + value.TimeOfDay;
        }

        private static string Text(DateTime value, int column)
        {
            switch (column)
            {
                case 0: return value.Day.ToString(CultureInfo.CurrentCulture);
                case 1: return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(value.Month);
                default: return value.Year.ToString(CultureInfo.CurrentCulture);
            }
        }

        private int TitleHeight
        {
            get { return MeasureText("A", TitleFont, 0).Height + 2; }
        }

        protected override void OnMouseDown(UIMouseEventArgs e)
        {
            base.OnMouseDown(e);
            Point p = e.HostPoint;
            Point origin = HostLocation;
            int x = p.X - origin.X, y = p.Y - origin.Y - TitleHeight;
            int rowHeight = Math.Max(1, (Height - TitleHeight) / 3);
            _pressedColumn = Math.Max(0, Math.Min(Columns - 1, x * Columns / Math.Max(1, Width)));
            _pressedStep = y < rowHeight ? -1 : (y >= 2 * rowHeight ? 1 : 0);
        }

        protected override void OnClick(UIMouseEventArgs e)
        {
            base.OnClick(e);
            if (_pressedColumn >= 0 && _pressedStep != 0)
            {
                _value = Step(_value, _pressedColumn, _pressedStep);
                Invalidate();
                if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
            }
            _pressedColumn = -1;
        }

        protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
            base.OnPaint(e, rect);
            Graphics g = e.Graphics;
            int titleHeight = TitleHeight;
            int rowHeight = Math.Max(1, (rect.Height - titleHeight) / 3);
            int columnWidth = rect.Width / Columns;
            var selectedRow = new Rectangle(rect.X, rect.Y + titleHeight + rowHeight, rect.Width, rowHeight);
            if (DefaultValueColor.A > 0)
            {
                using (var brush = new SolidBrush(DefaultValueColor))
                    g.FillRectangle(brush, selectedRow);
            }
            g.DrawRectangle(Pens.LightGray, selectedRow.X, selectedRow.Y, selectedRow.Width - 1, selectedRow.Height - 1);
            string[] titles = { "Day", "Month", "Year" };
            using (var format = CreateFormat(Resco.Drawing.Alignment.MiddleCenter, false))
            using (var titleBrush = new SolidBrush(Color.Gray))
            using (var selectedBrush = new SolidBrush(SelectedForeColor))
            using (var otherBrush = new SolidBrush(Color.DarkGray))
            {
                for (int c = 0; c < Columns; c++)
                {
                    int x = rect.X + c * columnWidth;
                    g.DrawString(titles[c], TitleFont, titleBrush, new Rectangle(x, rect.Y, columnWidth, titleHeight), format);
                    for (int r = -1; r <= 1; r++)
                    {
                        var cell = new Rectangle(x, rect.Y + titleHeight + (r + 1) * rowHeight, columnWidth, rowHeight);
                        g.DrawString(Text(Step(_value, c, r), c), Font, r == 0 ? selectedBrush : otherBrush, cell, format);
                    }
                }
            }
        }
    }
}
