using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Controls
{
	/// <summary>
	/// Row of cells that fill up to CellsComplete, optionally showing only the latest cell, drawn
	/// into an off-screen bitmap so only changed cells are invalidated.
	/// </summary>
	public class ProgressBar : UserControl
    {
		public static Color GreenCellColor = Color.FromArgb(140, 210,  50);
		public static Color RedCellColor =   Color.FromArgb(255,  80,   0);

		private Bitmap _bitmap;
		private int _totalCells = 0;
		private int _cellsComplete = 0;
		private bool _showSingleCell = false; // true to show only the currently completed cell
		private bool _continuousCells = false; // true to show cells as a continuous line
		private Color _cellColor = GreenCellColor;
		private ProgressBarCell[] _cells = null;
#region Constructors
		public ProgressBar()
		{
			InitializeComponent();

#region DISPLAY INITIALIZE ON A GRAPHICS OBJECT
			// Display must be initialised before ScaleX and ScaleY are used while drawing cells.
			using (Graphics g = CreateGraphics())
			{
				Brimeto.MGISSDK.Utilities.Display.Initialize(g);
			}
#endregion

			BackColor = Color.White;

			CreateCells();
		}

		/// <summary>
		/// Tracks its colour and whether it needs redrawing; changing the colour marks it dirty.
		/// </summary>
		private class ProgressBarCell
		{
			private Color _color;
			private bool _isDirty;

			public ProgressBarCell(Color backgroundColor)
			{
				_color = backgroundColor;
				_isDirty = true;
			}

			public Color Color
			{
				get { return _color; }
				set
				{
					if (_color != value)
					{
						_color = value;
						IsDirty = true;
					}
				}
			}

			public bool IsDirty
			{
				get { return _isDirty; }
				set { _isDirty = value; }
			}
		}
#endregion

#region Designer-visible properties
		public Color CellColor
		{
			get { return _cellColor; }
			set
			{
				_cellColor = value;
				SetCellColors();
			}
		}
		/// <summary>
		/// Rebuilds all cells and clamps CellsComplete so it stays within the new total.
		/// </summary>
		public int TotalCells
		{
			get { return _totalCells; }
			set
			{
				_totalCells = value;
				_cellsComplete = Math.Min(_cellsComplete, _totalCells);

				CreateCells();
				SetCellColors();	// Repaints for us
				UpdateBitmap(true);
			}
		}
		public int CellsComplete
		{
			get { return _cellsComplete; }
			set
			{
				if (value != _cellsComplete)
				{
					// Valid range is 0 to TotalCells inclusive.
					if (value < 0 || value > _totalCells) throw new ArgumentOutOfRangeException();

					_cellsComplete = value;

					SetCellColors();	// Repaints for us
				}
			}
		}
		public bool ShowSingleCell
		{
			get { return _showSingleCell; }
			set
			{
				if (value != _showSingleCell)
				{
					_showSingleCell = value;
					SetCellColors();	// Repaints for us
				}
			}
		}
		public bool ContinuousCells
		{
			get { return _continuousCells; }
			set
			{
				if (value != _continuousCells)
				{
					_continuousCells = value;
					UpdateBitmap(true);
				}
			}
		}

		public void Clear()
		{
			_totalCells = 0;
			_cellsComplete = 0;
			
			CreateCells();
			UpdateBitmap(true);
		}
		/// <summary>
		/// Flashes the cell after the last completed one; in single-cell mode the index wraps and
		/// the previous cell is cleared so only one cell shows.
		/// </summary>
		public void FlashNextCell(bool flashState, Color flashColor)
		{
			int cellToFlash = _cellsComplete;

			// Save next-to-current cell as background color, if we're going to alternate cells
			if (_showSingleCell)
			{
				if (cellToFlash >= _totalCells) cellToFlash %= _totalCells;
				if (cellToFlash < _totalCells)
				{
					if (_showSingleCell && _cellsComplete > 0)
					{
						int priorCell = _cellsComplete - 1;
						_cells[priorCell].Color = BackColor;
					}
				}
			}

			// Color the next cell in the flashing color, if indicated, or the background color
			if (cellToFlash < _totalCells)
			{
				_cells[cellToFlash].Color = flashState ? flashColor : BackColor;
				UpdateBitmap();
			}
		}
#endregion

#region Protected methods
		/// <summary>
		/// Bitmap is recreated at the new size and fully redrawn; painting relies on it, so a
		/// resize must happen before the first paint.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			_bitmap = new Bitmap(Width, Height);
			UpdateBitmap(true);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawImage(_bitmap, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
		}
		/// <summary>
		/// Skipped because OnPaint copies the whole bitmap, which already holds the background;
		/// painting it would flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Don't paint this control's background
		}
#endregion

#region Private methods
		private void CreateCells()
		{
			// Create the cells
			_cells = new ProgressBarCell[_totalCells];

			// Color all cells the background color
			for (int i = 0; i < _totalCells; ++i)
			{
				_cells[i] = new ProgressBarCell(BackColor);
			}
		}
		private void SetCellColors()
		{
			// Color cells before (and including) cellsComplete solid, those afterwards
			// blank
			Color priorCompleteCellColor = _showSingleCell ? BackColor : this.CellColor;
			int i = 0;
			for (; i < _cellsComplete - 1; ++i)
				_cells[i].Color = priorCompleteCellColor;
			if (_cellsComplete > 0) _cells[_cellsComplete - 1].Color = this.CellColor;
			for (i = _cellsComplete; i < _totalCells; ++i)
				_cells[i].Color = BackColor;

			// Repaint the entire control
			UpdateBitmap();
		}

		private void UpdateBitmap()
		{
			UpdateBitmap(false);
		}

		private void UpdateBitmap(bool fullRedraw)
		{
			using (Graphics g = Graphics.FromImage(_bitmap))
			{
				using (Pen borderPen = new Pen(Color.Black, Display.ScaleX(1)))
				{
					if (fullRedraw)
					{
						g.Clear(BackColor);

						int penOffset = (int)(borderPen.Width / 2);
						Rectangle borderRect = new Rectangle(penOffset, penOffset, Width - 2 * penOffset - 1, Height - 2 * penOffset - 1);
						g.DrawRectangle(borderPen, borderRect);
					}
				}
			}

			for (int i = 0; i < _totalCells; ++i)
			{
				if (fullRedraw || _cells[i].IsDirty)
				{
					Rectangle changedArea = DrawCell(i, _cells[i].Color);
					_cells[i].IsDirty = false;
					if (!fullRedraw)
						Invalidate(changedArea);
				}
			}

			if (fullRedraw)
				Invalidate();
		}

		private Rectangle DrawCell(int i, Color cellColor)
		{
			int cellGap;
			if (_continuousCells)
				cellGap = 0;
			else
			{
				// Gap between cells shrinks as cells get narrower: width per cell up to 10 gives
				// 1, up to 25 gives 2, wider gives 3, before scaling.
				if (Width / _totalCells <= 10)
					cellGap = Display.ScaleX(1);
				else if (Width / _totalCells <= 25)
					cellGap = Display.ScaleX(2);
				else
					cellGap = Display.ScaleX(3);
			}

			// Divide the available space among the cells, and calculate the
			// boundaries of the specified cell
			int xOffset = Display.ScaleX(3);
			// Adding one gap to the span lets the last cell's trailing gap fall outside the
			// border: Width 240, offset 3, gap 2, 10 cells gives 23.6 each.
			float cellWidth = (float)(Width - 2 * xOffset + cellGap) / _totalCells;
			int x1 = xOffset + (int)(i * cellWidth);
			int x2 = xOffset + (int)((i + 1) * cellWidth);

			// Create the box representing the extent of the cell being drawn
			int cellBoundsWidth = x2 - x1 - cellGap;
			int y = Display.ScaleY(3);
			int cellTop = y;
			int cellBoundsHeight = Height - 2 * y; ;
			Rectangle cellBounds = new Rectangle(x1, cellTop, cellBoundsWidth, cellBoundsHeight);

			// Create a graphics object and fill the specified cell with its color
			using (Graphics g = Graphics.FromImage(_bitmap))
			{
				using (Brush cellBrush = new SolidBrush(cellColor))
				{
					g.FillRectangle(cellBrush, cellBounds);
				}
			}

			return cellBounds;
		}
#endregion

		#region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ProgressBar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.Name = "ProgressBar";
			this.Size = new System.Drawing.Size(240, 20);
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components = null;
    }
}
