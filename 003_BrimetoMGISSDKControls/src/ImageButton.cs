/*
 * Draws a button from supplied bitmaps: a background image, an icon (plain or AlphaImage) and
 * text, each picked by enabled, pressed or normal state. The mouse and click overrides update a
 * held-down flag and a latched pressed flag, and they repaint only when the combined look changes.
 * On paint, icon and text positions are worked out once and cached until the normal icon, the text
 * or an explicit coordinate changes. Background, icon and text are then drawn in that order. A
 * transparent back color lets a parent implementing ITransparentControlParent paint behind the
 * button; otherwise the parent's BackColor is used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Controls
{
	public class ImageButton : UserControl
    {
		private Image _normalImage;
		private Image _pressedImage;
		private Image _disabledImage;
		private Image _normalIcon;
		private Image _pressedIcon;
		private Image _disabledIcon;
		/// <summary>
		/// When set, this takes precedence over the three state icons in both layout and drawing,
		/// and it has no per-state variants.
		/// </summary>
		private AlphaImage _alphaIcon;
        /// <summary>
        /// These are the computed draw positions, filled by PositionElements either from explicit
        /// coordinates or by centering.
        /// </summary>
        private Point _iconPos;
		private Point _textPos;

		private Color _normalBackColor = Color.Transparent;
		private Color _pressedBackColor = Color.Transparent;
		private Color _normalTextColor = Color.Black;
		private Color _pressedTextColor = Color.Black;
		private Color _disabledTextColor = Color.Black;
		private bool _drawButtonTransparent = true;
		private bool _drawIconTransparent = true;
		private Color _buttonTransparentColor = Color.Magenta;
		private Color _iconTransparentColor = Color.Magenta;

		/// <summary>
		/// Null means the coordinate is found by centering; a value pins it.
		/// </summary>
		private int? _iconX = null;
		private int? _iconY = null;
		private int? _textX = null;
		private int? _textY = null;

		/// <summary>
		/// The NormalIcon, Text and coordinate setters clear this so the next paint recomputes
		/// layout; other property changes reuse the cached positions.
		/// </summary>
		private bool _elementsPositioned = false;
        private bool _isToggleButton = false;
		/// <summary>
		/// This is the transient held-down state, cleared on mouse up or click; _pressed is the
		/// latched state that persists for toggle buttons.
		/// </summary>
		private bool _mouseDown = false;
		private bool _pressed = false;
#region Constructors
		public ImageButton()
		{
		}
#endregion

#region Designer-visible properties
		public Image NormalImage
		{
			get { return _normalImage; }
			set
			{
				if (_normalImage != value)
				{
					_normalImage = value;
					this.Invalidate();
				}
			}
		}
		public Image PressedImage
		{
			get { return _pressedImage; }
			set
			{
				if (_pressedImage != value)
				{
					_pressedImage = value;
					this.Invalidate();
				}
			}
		}
		public Image DisabledImage
		{
			get { return _disabledImage; }
			set
			{
				if (_disabledImage != value)
				{
					_disabledImage = value;
					this.Invalidate();
				}
			}
		}
		public Image NormalIcon
		{
			get { return _normalIcon; }
			set
			{
				if (_normalIcon != value)
				{
					_normalIcon = value;
					// Icon size drives layout, so positions must be recomputed. Only the normal
					// icon is measured, so pressed and disabled icons are drawn at positions sized
					// for it.
					_elementsPositioned = false;
					this.Invalidate();
				}
			}
		}
		public Image PressedIcon
		{
			get { return _pressedIcon; }
			set
			{
				if (_pressedIcon != value)
				{
					_pressedIcon = value;
					this.Invalidate();
				}
			}
		}
		public Image DisabledIcon
		{
			get { return _disabledIcon; }
			set
			{
				if (_disabledIcon != value)
				{
					_disabledIcon = value;
					this.Invalidate();
				}
			}
		}
		public AlphaImage AlphaIcon
		{
			get { return _alphaIcon; }
			set
			{
				if (_alphaIcon != value)
				{
					_alphaIcon = value;
					this.Invalidate();
				}
			}
		}

		public Color NormalBackColor
		{
			get { return _normalBackColor; }
			set
			{
				if (_normalBackColor != value)
				{
					_normalBackColor = value;
					this.Invalidate();
				}
			}
		}
		public Color PressedBackColor
		{
			get { return _pressedBackColor; }
			set
			{
				if (_pressedBackColor != value)
				{
					_pressedBackColor = value;
					this.Invalidate();
				}
			}
		}
		public Color NormalTextColor
		{
			get { return _normalTextColor; }
			set
			{
				if (_normalTextColor != value)
				{
					_normalTextColor = value;
					this.Invalidate();
				}
			}
		}
		public Color PressedTextColor
		{
			get { return _pressedTextColor; }
			set
			{
				if (_pressedTextColor != value)
				{
					_pressedTextColor = value;
					this.Invalidate();
				}
			}
		}
		public Color DisabledTextColor
		{
			get { return _disabledTextColor; }
			set
			{
				if (_disabledTextColor != value)
				{
					_disabledTextColor = value;
					this.Invalidate();
				}
			}
		}
		/// <summary>
		/// These four are read only at draw time, and their setters do not repaint.
		/// </summary>
		public bool DrawButtonTransparent
		{
			get { return _drawButtonTransparent; }
			set { _drawButtonTransparent = value; }
		}
		public bool DrawIconTransparent
		{
			get { return _drawIconTransparent; }
			set { _drawIconTransparent = value; }
		}
		public Color ButtonTransparentColor
		{
			get { return _buttonTransparentColor; }
			set { _buttonTransparentColor = value; }
		}
		public Color IconTransparentColor
		{
			get { return _iconTransparentColor; }
			set { _iconTransparentColor = value; }
		}

		public int? IconX
		{
			get { return _iconX; }
			set
			{
				if (_iconX != value)
				{
					_iconX = value;
					_elementsPositioned = false;
				}
			}
		}
		public int? IconY
		{
			get { return _iconY; }
			set
			{
				if (_iconY != value)
				{
					_iconY = value;
					_elementsPositioned = false;
				}
			}
		}
		public int? TextX
		{
			get { return _textX; }
			set
			{
				if (_textX != value)
				{
					_textX = value;
					_elementsPositioned = false;
				}
			}
		}
		public int? TextY
		{
			get { return _textY; }
			set
			{
				if (_textY != value)
				{
					_textY = value;
					_elementsPositioned = false;
				}
			}
		}
		public bool IsToggleButton
		{
			get { return _isToggleButton; }
			set { _isToggleButton = value; }
		}

		/// <summary>
		/// Setting a different value raises a click, so Click handlers run, and then takes the value.
		/// </summary>
		public bool Pressed
		{
			get { return _pressed; }
			set
			{
				if (_pressed != value)
				{
					// For a toggle button, OnClick has already flipped _pressed, so Click handlers
					// see the new value; for other buttons they see the old one. The assignment
					// that follows sets the final state either way.
					OnClick(EventArgs.Empty);
					_pressed = value;
				}
			}
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				if (base.Text != value)
				{
					base.Text = value;
					_elementsPositioned = false;
					this.Invalidate();
				}
			}
		}
#endregion

#region Protected methods
		protected override void OnEnabledChanged(EventArgs e)
		{
			// Refresh repaints at once, so the disabled or enabled images and text color show
			// before EnabledChanged handlers run.
			Refresh();
			base.OnEnabledChanged(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Repaint only when the visible state changes; a latched toggle already looks pressed,
			// so holding it down needs no repaint.
			bool oldAppears = AppearsPressed;
			_mouseDown = true;
			if (oldAppears != AppearsPressed)
				this.Refresh();
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			bool oldAppears = AppearsPressed;
			_mouseDown = false;
			if (oldAppears != AppearsPressed)
				this.Refresh();
		}
		protected override void OnClick(EventArgs e)
		{
			bool oldAppears = AppearsPressed;
			if (_isToggleButton)
				_pressed = !_pressed;
			// Clearing the held flag shows the button released unless a toggle latched it. The
			// repaint happens before base.OnClick, so the new look is drawn before Click handlers
			// run.
			_mouseDown = false;
			if (oldAppears != AppearsPressed)
				this.Refresh();
			base.OnClick(e);
		}
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Color backColor = AppearsPressed ? _pressedBackColor : _normalBackColor;
			if (backColor == Color.Transparent)
			{
				// Bounds is given in the parent's coordinates, so the parent can find the area
				// behind the button; when the parent paints it, the button skips its own
				// background fill.
				if (ParentDrawBackground(e.Graphics, this.Bounds))
					return;
				// As a fallback, use the parent's solid color; it is stored in BackColor so
				// base.OnPaintBackground fills with it.
				backColor = Parent.BackColor;
			}
			this.BackColor = backColor;
			base.OnPaintBackground(e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Redraw(e.Graphics);
		}
		protected virtual bool ParentDrawBackground(Graphics g, Rectangle bounds)
		{
			ITransparentControlParent parent = Parent as ITransparentControlParent;
			if (parent != null)
			{
				parent.DrawControlBackground(g, bounds);
				return true;
			}

			return false;
		}
#endregion

#region Private methods
		private bool AppearsPressed
		{
			get { return _mouseDown || _pressed; }
		}
		private void Redraw(Graphics g)
		{
			if (!_elementsPositioned)
			{
				PositionElements(g);
				_elementsPositioned = true;
			}

			// Button background
			Image buttonImage = null;
			// A state image is used only if one is supplied, and disabled beats pressed. A
			// disabled button with no disabled image can still show the pressed image if it is
			// latched.
			if (!Enabled && _disabledImage != null)
				buttonImage = _disabledImage;
			else if (AppearsPressed && _pressedImage != null)
				buttonImage = _pressedImage;
			else
				buttonImage = _normalImage;
			if (buttonImage != null)
				DrawImage(g, buttonImage, 0, 0, _drawButtonTransparent, _buttonTransparentColor);

			if (_alphaIcon != null)
			{
				// The alpha icon is drawn at its own size at the computed position, and the
				// transparency-key settings do not apply to it.
				Rectangle bounds = new Rectangle(_iconPos.X, _iconPos.Y, _alphaIcon.Width, _alphaIcon.Height);
				_alphaIcon.Draw(g, bounds);
			}
			else
			{
				// Button icon
				Image iconImage = null;
				if (!Enabled && _disabledIcon != null)
					iconImage = _disabledIcon;
				else if (AppearsPressed && _pressedIcon != null)
					iconImage = _pressedIcon;
				else
					iconImage = _normalIcon;
				if (iconImage != null)
					DrawImage(g, iconImage, _iconPos.X, _iconPos.Y, _drawIconTransparent, _iconTransparentColor);
			}

			// Button text
			if (!string.IsNullOrEmpty(Text))
			{
				// The disabled color wins over the pressed color; the pressed color applies only
				// while the button is enabled.
				Color textColor = _normalTextColor;
				if (!Enabled)
					textColor = _disabledTextColor;
				else if (AppearsPressed)
					textColor = _pressedTextColor;
				Brush textBrush = new SolidBrush(textColor);
				try
				{
					g.DrawString(Text, Font, textBrush, _textPos.X, _textPos.Y);
				}
				finally
				{
					if (textBrush != null)
						textBrush.Dispose();
				}
			}
		}
		private void DrawImage(Graphics g, Image image, int x, int y, bool drawTransparent, Color transparentColor)
		{
			// Specify a transparency color, if indicated
			ImageAttributes ia = new ImageAttributes();
			// Equal low and high keys make exactly that one color fully transparent, so for
			// example magenta pixels vanish and all other pixels draw.
			if (drawTransparent)
				ia.SetColorKey(transparentColor, transparentColor);

			// Setup parameters for drawing the entire image
			int w = image.Width;
			int h = image.Height;
			Rectangle destArea = new Rectangle(x, y, w, h);

			// Source and destination have the same size, so the image draws unscaled with its
			// top-left at (x, y); background images use (0, 0).
			g.DrawImage(image, destArea, 0, 0, w, h, GraphicsUnit.Pixel, ia);
		}
		private void PositionElements(Graphics g)
		{
			// Used the specified coordinates, if any
			if (_iconX != null) _iconPos.X = (int)_iconX;
			if (_iconY != null) _iconPos.Y = (int)_iconY;
			if (_textX != null) _textPos.X = (int)_textX;
			if (_textY != null) _textPos.Y = (int)_textY;

			// Calculate the bounding box of the text and icon
			int iconWidth = 0, iconHeight = 0;
			if (_alphaIcon != null)
			{
				iconWidth = _alphaIcon.Width;
				iconHeight = _alphaIcon.Height;
			}
			else  if (_normalIcon != null)
			{
				iconWidth = _normalIcon.Width;
				iconHeight = _normalIcon.Height;
			}
			int textHeight = 0, textWidth = 0;
			if (!string.IsNullOrEmpty(Text))
			{
				SizeF textArea = g.MeasureString(Text, Font);
				// The measured size is truncated to whole pixels.
				textWidth = (int)textArea.Width;
				textHeight = (int)textArea.Height;
			}

			// Put the icon above and the text below, if both are present
			if (iconHeight > 0 && textHeight > 0)
			{
				if (!_iconY.HasValue && !_textY.HasValue)
				{
					// Use an equal amount of spacing between icon, text, and button edges
					int h = (Height - iconHeight - textHeight) / 3;
					_iconPos.Y = h;
					_textPos.Y = h * 2 + iconHeight;
				}
				else if (!_iconY.HasValue)
				{
					// Center the icon between text and button edge
					_iconPos.Y = (_textPos.Y - iconHeight) / 2;
				}
				else if (!_textY.HasValue)
				{
					// Center the text between icon and button edge
					int y = _iconPos.Y + iconHeight;
					// Example: an icon at Y 4 that is 24 high gives y = 28; with Height 60 and
					// text 12, the text goes to 28 + 10 = 38.
					_textPos.Y = y + (Height - y - textHeight) / 2;
				}
			}
			else
			{
				// Just vertically center the icon or text, whichever one is present
				if (iconHeight > 0)
				{
					// A lone element is centered vertically, while an explicit Y leaves it
					// untouched. An element that is not present keeps its previous position.
					if (!_iconY.HasValue)
						_iconPos.Y = (Height - iconHeight) / 2;
				}
				else if (textHeight > 0)
				{
					if (!_textY.HasValue)
						_textPos.Y = (Height - textHeight) / 2;
				}
			}

			// Horizontally center the icon and/or text, if X was not specified
			if (!_iconX.HasValue && iconWidth > 0)
				_iconPos.X = (Width - iconWidth) / 2;
			if (!_textX.HasValue && textWidth > 0)
				_textPos.X = (Width - textWidth) / 2;
		}
#endregion

#region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer component container, if one was created, before base disposal.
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
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Size = new System.Drawing.Size(20, 20);
		}
#endregion

		private System.ComponentModel.IContainer components = null;
    }
}
