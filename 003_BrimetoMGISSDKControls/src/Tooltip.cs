using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Controls
{
	/// <summary>
	/// Represents a UserControl which is designed to appear as a tooltip window containing two
	/// text fields, followed by any number of hyperlinks.  Each hyperlink can contain a callback
	/// handler which will be called when the user clicks on the hyperlink.  The ToolTip class is designed to be used
	/// on the FieldWorker mobile client, but can be used on WorkLink Windows desktop (WorkLinkDesktop), and WorkLinkOnline,
	/// but since tooltips do not behave the same way on desktop platforms, it is recommended that tooltips be used on
	/// mobile clients only.
	/// </summary>
	public class Tooltip : UserControl
	{
		static Tooltip _currentInstance;
		Font _titleFont;
		Font _hyperlinkFont;
		string _titleText;
		string _bodyText;
		Point _screenLocation;
		int _closeAfter = 0;
		Timer _timeoutTimer;
		List<TooltipHyperlink> _hyperlinks = new List<TooltipHyperlink>();
		ImageList _imageList;
		int _imageIndex = -1;
		bool _showImageLeftOfText = false;
		bool _gotMouseDown = false;
		Rectangle _suppressMouseEventsInRect;
		Point _mouseDownPoint;
		bool _closed = false;
		int _leftMargin, _rightMargin, _topMargin, _bottomMargin, _imageMargin;
		int _yOffset = 0;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Occurs when the tooltip has closed
		/// </summary>
		public event EventHandler Closed;

		/// <summary>
		/// Initializes a new instance of the Tooltip class.
		/// </summary>
		public Tooltip()
		{
			InitializeComponent();

			// Display is initialized before the ScaleX calls below use it.
			using (Graphics g = CreateGraphics())
			{
				Display.Initialize(g);
			}

			_leftMargin = Display.ScaleX(5);
			_rightMargin = Display.ScaleX(3);
			_topMargin = Display.ScaleX(3);
			_bottomMargin = Display.ScaleX(3);
			_imageMargin = Display.ScaleX(3);

			// The title and link fonts are built once from the control's font, so later Font
			// changes do not reach them.
			CreateFonts();
		}

		/// <summary>
		/// Gets the text of the control; the tooltip always returns an empty string.
		/// </summary>
		public override string Text
		{
			// The getter always returns an empty string, while the setter still passes the value
			// to the base class.
			get { return ""; }
			set { base.Text = value; }
		}
		/// <summary>
		/// Gets and sets the tooltip window title text; this is the first text line in the tooltip and uses
		/// a larger, bolded font compared to the body text.
		/// </summary>
		public string TitleText { get { return _titleText; } set { _titleText = value; } }
		/// <summary>
		/// Gets and sets the tooltip window body text; this text appears directly below the title text.
		/// </summary>
		public string BodyText { get { return _bodyText; } set { _bodyText = value; } }

		/// <summary>
		/// Gets and sets where the tooltip window should be displayed; this is in terms of screen coordinates
		/// and not coordinates relative to the parent window.
		/// </summary>
		public Point ScreenLocation { get { return _screenLocation; } set { _screenLocation = value; } }
		
		/// <summary>
		/// Gets and sets the amount to vertically offset the tooltip window from the ScreenLocation automatically.
		/// </summary>
		public int YOffset { get { return _yOffset; } set { _yOffset = value; } }

		/// <summary>
		/// Gets and sets the number of milliseconds to wait before automatically closing the tooltip.  Set
		/// to zero to keep the Tooltip open indefinatetly.
		/// </summary>
		public int CloseAfter { get { return _closeAfter; } set { _closeAfter = value; } }

		/// <summary>
		/// Gets and sets the ImageList where the tooltip gets any images from; this ImageList must stay alive as
		/// long as the tooltip window is visible
		/// </summary>
		public ImageList ImageList { get { return _imageList; } set { _imageList = value; } }

		/// <summary>
		/// Gets and sets the index of the image in the ImageList which should be displayed to the right of the
		/// title (and body) text, bottom middle, or to the left of the title and body text.
		/// </summary>
		public int ImageIndex { get { return _imageIndex; } set { _imageIndex = value; } }

		/// <summary>
		/// Gets and sets where to draw the image, to the left of the tooltip text if true, otherwise to the right 
		/// of the tooltip text or below if true and no hyperlinks are specified
		/// </summary>
		public bool ShowImageLeftOfText { get { return _showImageLeftOfText; } set { _showImageLeftOfText = value; } }

		/// <summary>
		/// Adds a callback (hyperlink) to the bottom of the tooltip
		/// </summary>
		/// <param name="text">The displayable text of the link</param>
		/// <param name="callback">A call back method to be called when the user clicks on the tooltip</param>
		public void AddHyperlink(string text, TooltipCallbackEventHandler callback)
		{
			// Links are laid out one per row in the order they were added.
			_hyperlinks.Add(new TooltipHyperlink(text, callback));			
		}
		/// <summary>
		/// Adds a hyperlink (callback) to the bottom of the tooltip
		/// </summary>
		/// <param name="text">The displayable text of the link</param>
		/// <param name="callback">A call back method to be called when the user clicks on the tooltip</param>
		/// <param name="imageIndex">The index of the image in the tooltip's ImageList to use as an icon to the right of the hyperlink text</param>
		public void AddHyperlink(string text, TooltipCallbackEventHandler callback, int imageIndex)
		{
			_hyperlinks.Add(new TooltipHyperlink(text, callback,imageIndex));			
		}
		/// <summary>
		/// Adds a hyperlink (command) to the bottom of the tooltip
		/// </summary>
		/// <param name="command">The command to execute when the user clicks on the hyperlink; this also provides the
		/// text of the hyperlink and the image index, if any</param>
		public void AddHyperlink(ICommand command)
		{
			_hyperlinks.Add(new TooltipHyperlink(command));			
		}
		/// <summary>
		/// Adds a hyperlink (command) to the bottom of the tooltip
		/// </summary>
		/// <param name="command">The command to execute when the user clicks on the hyperlink; this also provides the
		/// text of the hyperlink and the image index, if any</param>
		/// <param name="imageIndex">The index of the image in the tooltip's ImageList to use as an icon to the right of the hyperlink text; this
		/// will override an image provided by the command</param>
		public void AddHyperlink(ICommand command, int imageIndex)
		{
			_hyperlinks.Add(new TooltipHyperlink(command,imageIndex));			
		}

		/// <summary>
		/// Clears all hyperlinks already added to the tooltip.
		/// </summary>
		public void ClearHyperlinks()
		{
			_hyperlinks.Clear();
		}

		/// <summary>
		/// Updates the user interface resulting from changes to the Location, ImageList, or ImageIndex properties
		/// </summary>
		public void UpdateSize()
		{
			// Size comes before location because SetWindowLocation reads Width and Height.
			SetWindowSize();
			SetWindowLocation();
		}

		/// <summary>
		/// Sets the font size of the hyperlink font
		/// </summary>
		public void SetHyperlinkFontSize(float fontSize)
		{
			// This affects sizing only if it is called before Show or UpdateSize.
			_hyperlinkFont = new Font(Font.Name, fontSize, (FontStyle.Underline | FontStyle.Italic));
		}

		/// <summary>
		/// Suppresses MouseDown events which can occur in this rectangle when the tool tip is closed due to an
		/// outside click.  This rectangle is in terms of screen coordinates and not tool tip client coordinates.
		/// 
		/// This is needed to prevent programs from resurrecting a tool tip immediately after the first closes
		/// due to a mouse click; this often causes a flashing behavior as the tool tip appears to close and 
		/// reopen immediately.  The rectangle is normally where the control was which displayed the tooltip.
		/// </summary>
		/// <param name="rect">The rectangle where additional MouseDown events should be suppressed after the tooltip is closed</param>
		public void SuppressMouseEventsInRect(Rectangle rect)
		{
			_suppressMouseEventsInRect = rect;
		}



		/// <summary>
		/// Closes the most recently shown Tooltip.
		/// </summary>
		public static void CloseCurrentInstance()
		{
			// Close ignores repeated calls, so calling this more than once is harmless; Close also
			// clears _currentInstance.
			if (_currentInstance != null)
				_currentInstance.Close();
		}

		/// <summary>
		/// Shows the tooltip window.
		/// </summary>
		public void Show(Control parent)
		{
			// Close the any tooltip window which was still running.
			if (_currentInstance != null && _currentInstance != this)
				CloseCurrentInstance();

			// If asked to close after some delay, start a timer; the form will close when the
			// value in CloseAfter elapses without user action.
			if (_closeAfter != 0)
			{
				// Interval is in milliseconds. The Windows Forms timer ticks on the UI thread, and
				// Close stops it and detaches the handler.
				_timeoutTimer = new Timer();
				_timeoutTimer.Interval = _closeAfter;
				_timeoutTimer.Enabled = true;
				_timeoutTimer.Tick += new EventHandler(timeoutTimer_Tick);
			}

			// Parent must be set before sizing and placing. SetWindowLocation does nothing without
			// a parent, and it reads Width and Height, so SetWindowSize goes first.
			Parent = parent;
			SetWindowSize();
			SetWindowLocation();

			BringToFront();
			// With capture held, taps outside the tooltip still arrive here, which is how an
			// outside tap closes it in OnMouseUp.
			Capture = true;

			_currentInstance = this;
		}

		/// <summary>
		/// Closes / destroys the Tooltip tooltip window.  This method works even if Show was called programattically.
		/// </summary>
		public void Close()
		{
			// Don't close the window more than once!
			if (!_closed)
			{
				// The flag is set first so that a Close re-entered from a Closed handler or a late
				// timer tick does nothing.
				_closed = true;

				this.Capture = false;
				Parent = null;

				if (_timeoutTimer != null)
				{
					_timeoutTimer.Enabled = false;
					_timeoutTimer.Tick -= new EventHandler(timeoutTimer_Tick);
					_timeoutTimer = null;
				}

				// Closed fires before Dispose so handlers can still read the tooltip's properties.
				OnClosed();
				Dispose();

				_currentInstance = null;
			}
		}


		/// <summary>
		/// Called when the hide timer triggers the close of the window
		/// </summary>
		void timeoutTimer_Tick(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Captures the mouse; a mouse down event (which starts a mouse drag) and then a mouse up event within the
		/// control will trigger the command, while any other condition will close the popup tooltip.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Capturing the mouse during a tooltip is pretty dangerous.  We hae to capture the mouse
			// remainder of this mouse down event, until it ends in a mouse up; we'll try to consume that mouse
			// up event provided that the mouse up event happens in the tooltip window.  

			_gotMouseDown = true;
			// The mouse-down point is kept in client coordinates, the same as the points passed to
			// OnMouseMove.
			_mouseDownPoint = new Point(e.X, e.Y);
			
			base.OnMouseDown(e);
		}

		/// <summary>
		/// During the drag, watch for situations where the user drags significantly outside the control.  We will close
		/// the control and let the FieldWorker application get the events by ending mouse capture.  We will get
		/// the mouse up event there, sure, but we allow that its an accident and so allow the command to get that
		/// event.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point localPt = new Point(e.X, e.Y);
			
			// A 2-pixel slop keeps finger jitter from counting as a drag. For a down at (10,10), a
			// move to (12,10) is ignored, while (13,10) is checked against the client area.
			if (_gotMouseDown && (Math.Abs(_mouseDownPoint.X - localPt.X) > 2 || Math.Abs(_mouseDownPoint.Y - localPt.Y) > 2))
			{
				bool mouseIsInsideControl = ClientRectangle.Contains(localPt);

				if (!mouseIsInsideControl)
					Close();
			}

			// Once Close has run the control is disposed, so base handlers are not raised.
			if (!_closed)
				base.OnMouseMove(e);
		}

		/// <summary>
		/// Intercepts the mouse up event and triggers the appropriate callback or closes the tooltip window.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Win CE control doesn't catch MouseUp event if no MouseDwon event is previously registered. 
			// So here is a tricky solution to fix the problem.
			if (!_gotMouseDown)
			{
				// A mouse up with no earlier mouse down on this control (such as the tap that
				// opened it) keeps the tooltip open and takes capture again, so the next down/up
				// pair reaches it.
				Capture = true;					
				return;
			}			

			Point clientPoint = new Point(e.X, e.Y);
			Point screenPoint = PointToScreen(clientPoint);
			// Computed before Close, since PointToScreen and ClientRectangle are read while the
			// control still has its parent and has not been disposed.
			bool mouseIsInsideControl = ClientRectangle.Contains(clientPoint);
			TooltipHyperlink hyperlink = null;

			// Find out if the user clicked on a hyperlink within the tooltip.
			foreach (TooltipHyperlink link in _hyperlinks)
			{
				// TextRect is assigned in OnPaint, so hit-testing relies on the tooltip having
				// been painted at least once. The first link whose rectangle holds the point wins.
				if (link.TextRect.Contains(clientPoint))
				{
					hyperlink = link;
					break;
				}
			}
			
			// Close runs before the callback so that a callback which shows another tooltip sets
			// _currentInstance after this one has already cleared it. The link and the point are
			// found first because Close detaches and disposes the control.
			Close();

			// If we clicked on a link, then execute the appropriate function; otherwise, if we clicked outside the tooltip
			// window, forward this event on to the guy who is really supposed to get it, except for exceptions.
			if (hyperlink != null)
			{
				// The callback receives the tooltip's anchor location, not the tap point.
				hyperlink.ExecuteCallback(this, _screenLocation);
			}
			else
			{
				// Rectangle.Empty contains no point, so if SuppressMouseEventsInRect was never
				// called every outside tap is replayed.
				if (!mouseIsInsideControl && !_suppressMouseEventsInRect.Contains(screenPoint))
				{
					// In the code below; this code tries to create the same scenario that existed moments before the
					// ToolTip was closed.  The mouse up event(the one that just happened)
					// triggers the OnMapForeignMouseUp callback to macro notebook, which then checks to see if
					// the mouse is over a non-map area.  The tooltip is closed before the OnMouseUp event arrives.
					// So when the OnMapForeignMouseUp executes; brimeto assumes that the mouse is not hovering over a 
					// non-map area.  That is not the case.  The non-map area is still there.
					// A consequence of mouse is over a non-map area is that the cursor changes to a different state.
					// To fix the problem post a mouse up and mouse down event at a screen location where the user,
					// clicked we will cause the tooltip to be closed, followed by virtual mouse events which will
					// cause the program to operate properly.  Also resetting the cursor simulates some additional
					// messages that might have been really lost.
					
					Native.MouseDown(screenPoint);
					System.Windows.Forms.Cursor.Hide();
					Native.MouseUp(screenPoint);
				}
			}
		}

		/// <summary>
		/// Draws the tooltip contents
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// Create a pen to draw the border around the window.
			Pen p = new Pen(Color.Black, Display.ScaleX(1));
			Brush textBrush = new SolidBrush(ForeColor);
			Brush linkBrush = new SolidBrush(Color.Blue);
			// The border is inset by half the pen width because the stroke is centred on the
			// rectangle edge. With a 2 px pen and Width 140, the rectangle runs from x 1 to 138
			// and the stroke stays inside.
			int space = (int)p.Width / 2;

			// Draw a border around the window.
			Rectangle r = new Rectangle(space, space, Width - (2 * space) - 1, Height - (space * 2) - 1);
			g.DrawRectangle(p, r);

			SizeF titleSize = g.MeasureString(_titleText, _titleFont);
			SizeF bodySize = g.MeasureString(_bodyText, Font);
			int textLeft = _leftMargin;

			// Determine where we should draw some of this guy...
			int imageWidth = (_imageList == null) ? 0 : _imageList.ImageSize.Width;

			if (ShowImageLeftOfText && _imageIndex != -1)
			{
				DrawImage(g, _imageIndex, _imageMargin, _topMargin);
				// The text shifts past the image. With a margin of 3 and a 16 px image, the text
				// starts at x 22.
				textLeft = _imageMargin + imageWidth + _imageMargin;
			}
			
			g.DrawString(_titleText, _titleFont, textBrush, textLeft, _topMargin);
			g.DrawString(_bodyText, Font, textBrush, textLeft, _topMargin + titleSize.Height);

			if (!ShowImageLeftOfText && _imageIndex != -1)
			{
				DrawImage(g, _imageIndex, this.Width - _rightMargin-imageWidth, _topMargin);
			}
			

			// Now draw the hyperlinks.
			int y = (int)(_topMargin + titleSize.Height + bodySize.Height + Display.ScaleY(1));

			foreach (TooltipHyperlink link in _hyperlinks)
			{
				g.DrawString(link.Text, _hyperlinkFont, linkBrush, _leftMargin, y);
				SizeF size = g.MeasureString(link.Text, _hyperlinkFont);
				int width = (int)size.Width;
				// Each row also gets one extra scaled pixel, mirrored in SetWindowSize so the
				// window height matches what is drawn.
				int height = (int)size.Height + Display.ScaleY(1);

				link.TextRect = new Rectangle(textLeft, y, width, height);

				if (link.ImageIndex != -1)
				{
					DrawImage(g, link.ImageIndex, this.Width - _rightMargin - imageWidth, y);
				}

				y += height;

			}		
	
			textBrush.Dispose();
			linkBrush.Dispose();
			p.Dispose();			
			
			base.OnPaint(e);
		}

		/// <summary>
		/// Fires the OnClosed event.
		/// </summary>
		void OnClosed()
		{
			if (Closed != null)
				Closed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Draws the image in this tooltip window at the specified location and with the specified index.
		/// </summary>
		void DrawImage(Graphics g, int imageIndex, int x, int y)
		{
			// Any out-of-range index, including -1, draws nothing.
			if (_imageList != null && imageIndex >= 0 && imageIndex < _imageList.Images.Count)
			{
				ImageAttributes imageAttr = new ImageAttributes();
				// Magenta pixels are drawn transparent.
				imageAttr.SetColorKey(Color.Magenta, Color.Magenta);

				Image image = _imageList.Images[imageIndex];
				int width = image.Width;
				int height = image.Height;

				Rectangle destRect = new Rectangle(x, y, width, height);
				g.DrawImage(image, destRect, 0, 0, width, height, GraphicsUnit.Pixel, imageAttr);
			}
		}

		/// <summary>
		/// Creates the fonts to use with the tooltip window.
		/// </summary>
		void CreateFonts()
		{
			_titleFont = new Font(Font.Name, Font.Size, FontStyle.Bold);
			_hyperlinkFont = new Font(Font.Name, Font.Size, (FontStyle.Underline | FontStyle.Italic));
		}

		/// <summary>
		/// Resizes the window to be as big as the longest string and the combined heights of the rows
		/// </summary>
		void SetWindowSize()
		{
			using (Graphics g = CreateGraphics())
			{
				SizeF size = new SizeF(0,0);
				int width = 0, height = 0;

				// Start by measuring the title; this guy effects the width and height.
				if (_titleText != "")
				{
					// An empty title adds nothing to the width or height.
					size = g.MeasureString(_titleText, _titleFont);
					width = Math.Max(width, (int)size.Width);
					height += (int)size.Height;
				}

				// Measure the body; this guys probably just effects the height...
				if (_bodyText != "")
				{
					size = g.MeasureString(_bodyText, Font);
					width = Math.Max(width, (int)size.Width);
					height += (int)size.Height;
				}						

				// Now do the hyperlinks...				
				if (_hyperlinks.Count > 0)
					height += Display.ScaleY(1);

				foreach (TooltipHyperlink link in _hyperlinks)
				{
					size = g.MeasureString(link.Text, _hyperlinkFont);
					width = Math.Max(width, (int)size.Width);
					height += (int)size.Height + Display.ScaleY(1);
				}

				// If there are images, then make sure the window is big enough to draw them...
				if (HasImages)
				{
					// The image column adds its width plus 10 scaled pixels. The height only grows
					// to the image height when the text is shorter.
					width += _imageList.ImageSize.Width + Display.ScaleX(10);
					height = Math.Max(height, _imageList.ImageSize.Height);
				}
        
				// Add in some more space  on the left and right for borders...
				width += _leftMargin + _rightMargin;
				// After this the width is capped at the screen width; the height is never capped.
				height += _topMargin + _bottomMargin;

				// Don't let them get larger than the screen width...
				width = Math.Min(width, Display.ScreenWidth);

				// Finally, assign the computed values...
				Size = new Size(width, height);
			}
		}

		/// <summary>
		/// Repositions the window based on where it should be on the screen
		/// </summary>
		void SetWindowLocation()
		{
			Control parent = Parent;

			if (parent != null)
			{
				Point localPoint = parent.PointToClient(_screenLocation);
				// The absolute YOffset, scaled, always places the tooltip below the anchor point,
				// never above it.
				Rectangle r = new Rectangle(localPoint.X, localPoint.Y + Display.ScaleY(Math.Abs(this.YOffset)),this.Width,this.Height); 
				Rectangle parentRect = parent.ClientRectangle;
				
				// If the window will hang off the right-hand side of the form, then show the window to the left
				// of the parent control.
				if (r.Right > parentRect.Right)
				{
					// This compares the width with the parent-local X of the anchor. If the width fits,
					// the tooltip flips to the left of the point. Otherwise it is shifted so its
					// right edge meets the parent's right edge, but never past the parent's left
					// edge.
					if (r.Width <= localPoint.X)
					{
						r.X -= r.Width;
					}
					else
					{
						r.X -= (r.Right - parentRect.Right);
						r.X = Math.Max(r.X, parentRect.X);
					}
				}							

				// Same thing for the bottom...
				if (r.Bottom > parentRect.Bottom)
				{
					// When flipped above, it moves up by its height plus twice the offset, leaving
					// the same gap above the point that it had below. With a local Y of 300, an
					// offset of 10 and a height of 60: r.Y is 310, newY is 310 - 60 - 20 = 230, so
					// the bottom sits at 290.
					int flipOffset = Display.ScaleY(Math.Abs(this.YOffset)*2);
	
					int newY = r.Y - r.Height - flipOffset;
					if (newY < parentRect.Top)
					{
						// This clamps to the parent's top, which may overlap the anchor point.
						newY = parentRect.Top;			
					}

					r.Y = newY;
				}				

				Location = new Point(r.Left, r.Top);
			}
		}

		/// <summary>
		/// Returns true if the tooltip or one of its hyperlinks has an image to draw
		/// </summary>
		bool HasImages
		{
			get
			{
				if (_imageList != null)
				{
					// True if the title's index or any link's index is valid for the list.
					int count = _imageList.Images.Count;					
						
					// If the image of the title matches then the tooltip has an image
					if (_imageIndex >= 0 && _imageIndex < count)
						return true;

					// Look for an image for a hyperlink...
					foreach (TooltipHyperlink link in _hyperlinks)
					{
						if (link.ImageIndex >= 0 && link.ImageIndex < count)
							return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Tooltip
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(206)));
			this.Name = "Tooltip";
			this.Size = new System.Drawing.Size(140, 40);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
