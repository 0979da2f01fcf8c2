/*
 * A panel that acts like a button, switching its background and border between normal, pressed and
 * focused looks. Each appearance property stores its value and, on change, calls UpdateBackground
 * or UpdateBorder. These copy the chosen values onto the base panel and refresh unless layout is
 * suspended. Mouse down, up and click drive the Pressed flag. With DeferPressedStateUpdate set, a
 * 200 ms timer delays the pressed look, so a press released within 200 ms never shows it, while a
 * click still shows it for 150 ms. An optional icon is kept as a child UIAlphaImage placed by
 * IconLayout.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using Resco.UIElements;
using Resco.Drawing;

using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Dialog.WindowsMobile;

using Timer = System.Windows.Forms.Timer;

namespace Brimeto.OBVANEX.WindowsMobile
{
	public class UIClickablePanel : UIPanel
	{
		private Color _normalBackColor = Color.Transparent;
		private Image _normalBackgroundImage;
		private GradientColor _normalBackgroundGradient;
		private Color _pressedBackColor = ColorScheme.ButtonPressed;
		private Image _pressedBackgroundImage;
		private Color _normalBorderColor = Color.Transparent;
		private int _normalBorderThickness;
		private Color _focusedBorderColor = ColorScheme.ButtonPressed;
		private int _focusedBorderThickness;
		private Color _pressedBorderColor = Color.Transparent;
		private int _pressedBorderThickness;
		private bool _scaleBorderThickness;

		/// <summary>
		/// Both update methods read this to choose between the normal and pressed values; change it
		/// only through Pressed so the look follows.
		/// </summary>
		private bool _pressed;
		private bool _deferPressedStateUpdate;

		/// <summary>
		/// True between SuspendLayout and ResumeLayout, which makes property changes skip Refresh.
		/// This class does not refresh on resume itself.
		/// </summary>
		private bool _suspended;

		/// <summary>
		/// Non-null only while a deferred press is waiting for its tick.
		/// </summary>
		private Timer _pressedTimer;

		private UIAlphaImage _iconElement;
		/// <summary>
		/// Starts centered with an empty size, which the first icon fills in with its own size.
		/// </summary>
		private ElementLayout _iconLayout = new ElementLayout(HAlignment.Center, VAlignment.Middle, 0, 0, 0, 0, 0, 0);

		public UIClickablePanel()
		{
			EnableScroll = false;
		}

		/// <summary>
		/// Hides the base BackColor: it holds the normal color, and UpdateBackground writes the
		/// base color from it or from the pressed color.
		/// </summary>
		public Color BackColor
		{
			get
			{
				return _normalBackColor;
			}
			set
			{
				if (_normalBackColor != value)
				{
					_normalBackColor = value;
					UpdateBackground();
				}
			}
		}

		public Image BackgroundImage
		{
			get
			{
				return _normalBackgroundImage;
			}
			set
			{
				if (_normalBackgroundImage != value)
				{
					_normalBackgroundImage = value;
					UpdateBackground();
				}
			}
		}

		/// <summary>
		/// Used only while the panel is not pressed, because a press clears the base gradient.
		/// </summary>
		public GradientColor BackgroundGradient
		{
			get
			{
				return _normalBackgroundGradient;
			}
			set
			{
				if (_normalBackgroundGradient != value)
				{
					_normalBackgroundGradient = value;
					UpdateBackground();
				}
			}
		}

		public Image PressedBackgroundImage
		{
			get
			{
				return _pressedBackgroundImage;
			}
			set
			{
				if (_pressedBackgroundImage != value)
				{
					_pressedBackgroundImage = value;
					UpdateBackground();
				}
			}
		}

		public Color PressedBackColor
		{
			get
			{
				return _pressedBackColor;
			}
			set
			{
				if (_pressedBackColor != value)
				{
					_pressedBackColor = value;
					UpdateBackground();
				}
			}
		}

		/// <summary>
		/// Hides the base BorderColor in the same way; UpdateBorder picks the value that the base
		/// panel shows.
		/// </summary>
		public Color BorderColor
		{
			get
			{
				return _normalBorderColor;
			}
			set
			{
				if (_normalBorderColor != value)
				{
					_normalBorderColor = value;
					UpdateBorder();
				}
			}
		}

		/// <summary>
		/// The setter calls no update, so a change shows only at the next border update.
		/// </summary>
		public bool ScaleBorderThickness
		{
			get
			{
				return _scaleBorderThickness;
			}
			set
			{
				_scaleBorderThickness = value;
			}
		}

		public int BorderThickness
		{
			get
			{
				return _normalBorderThickness;
			}
			set
			{
				if (_normalBorderThickness != value)
				{
					_normalBorderThickness = value;
					UpdateBorder();
				}
			}
		}

		/// <summary>
		/// Focus outranks a press, so while focused these values apply even when the panel is
		/// pressed.
		/// </summary>
		public Color FocusedBorderColor
		{
			get
			{
				return _focusedBorderColor;
			}
			set
			{
				if (_focusedBorderColor != value)
				{
					_focusedBorderColor = value;
					UpdateBorder();
				}
			}
		}

		public int FocusedBorderThickness
		{
			get
			{
				return _focusedBorderThickness;
			}
			set
			{
				if (_focusedBorderThickness != value)
				{
					_focusedBorderThickness = value;
					UpdateBorder();
				}
			}
		}

		public Color PressedBorderColor
		{
			get
			{
				return _pressedBorderColor;
			}
			set
			{
				if (_pressedBorderColor != value)
				{
					_pressedBorderColor = value;
					UpdateBorder();
				}
			}
		}

		public int PressedBorderThickness
		{
			get
			{
				return _pressedBorderThickness;
			}
			set
			{
				if (_pressedBorderThickness != value)
				{
					_pressedBorderThickness = value;
					UpdateBorder();
				}
			}
		}

		public bool DeferPressedStateUpdate
		{
			get
			{
				return _deferPressedStateUpdate;
			}
			set
			{
				_deferPressedStateUpdate = value;
			}
		}

		public bool Pressed
		{
			get
			{
				return _pressed;
			}
			set
			{
				// Updates run only on a real change, so setting the same value does not refresh.
				if (_pressed != value)
				{
					_pressed = value;
					UpdateBorder();
					UpdateBackground();
				}
			}
		}

		public AlphaImage Icon
		{
			get
			{
				return _iconElement != null ? _iconElement.AlphaImage : null;
			}
			set
			{
				// Null removes and forgets the child element, but the icon layout is kept for the
				// next icon.
				if (value == null)
				{
					if (_iconElement != null)
					{
						Children.Remove(_iconElement);
						_iconElement = null;
					}
				}
				else
				{
					// The child is made once and is left out of hit testing, so taps on it reach
					// the panel.
					if (_iconElement == null)
					{
						_iconElement = new UIAlphaImage();
						Children.Add(_iconElement);
						_iconElement.IsHitTestVisible = false;
					}
					// A size set earlier wins. For example, a 32x32 image on a new panel gives a
					// 32x32 layout, and a later 16x16 image still gets 32x32.
					if (_iconLayout.Size.IsEmpty)
					{
						_iconLayout.Size = value.Size;
					}
					_iconElement.Layout = _iconLayout;
					_iconElement.AlphaImage = value;
				}
			}
		}

		public Point IconLocation
		{
			get
			{
				return _iconLayout.Location;
			}
			set
			{
				// Alignment is set to left and top together with the location, then applied
				// through IconLayout so an existing icon element picks it up.
				ElementLayout layout = _iconLayout;
				layout.HorizontalAlignment = HAlignment.Left;
				layout.VerticalAlignment = VAlignment.Top;
				layout.Location = value;

				IconLayout = layout;
			}
		}

		public ElementLayout IconLayout
		{
			get
			{
				return _iconLayout;
			}
			set
			{
				_iconLayout = value;
				// Without an icon element, the layout is only stored until the next Icon set.
				if (_iconElement != null)
				{
					_iconElement.Layout = value;
				}
			}
		}

		protected override void OnMouseDown(UIMouseEventArgs e)
		{
			if (_deferPressedStateUpdate)
			{
				// Each deferred press starts a new timer. Its first tick sets the pressed look
				// unless mouse up or click has killed it first.
				_pressedTimer = new Timer();
				_pressedTimer.Interval = 200;
				_pressedTimer.Enabled = true;
				_pressedTimer.Tick += new EventHandler(pressedTimer_Tick);
			}
			else
			{
				Pressed = true;
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(UIMouseEventArgs e)
		{
			if (_deferPressedStateUpdate)
			{
				KillPressedTimer();
			}
			// The pressed look is cleared on every release, deferred or not.
			Pressed = false;

			base.OnMouseUp (e);
		}

		protected override void OnClick (UIMouseEventArgs e)
		{
			if (_deferPressedStateUpdate)
			{
				// The timer is killed first so a late tick cannot set Pressed again after the
				// click.
				KillPressedTimer();
				Pressed = true;

				// Need to give the user some sort of feedback we were clicked
				// so sleep allows paint messages to go out before we click
				Thread.Sleep(150);
			}
			// Reached in both modes, so the base click handler always sees the panel unpressed.
			Pressed = false;
			base.OnClick (e);
		}

		protected override void OnGotFocus()
		{
			base.OnGotFocus ();
			// Runs after the base handler and picks the focused or normal border from Focused.
			UpdateBorder();
		}

		protected override void OnLostFocus()
		{
			base.OnLostFocus ();
			UpdateBorder();
		}

		public override void SuspendLayout()
		{
			_suspended = true;
			// The flag is raised before the base suspends and is lowered only after the base
			// resumes.
			base.SuspendLayout();
		}

		public override void ResumeLayout()
		{
			base.ResumeLayout();
			_suspended = false;
		}

		private void pressedTimer_Tick(object sender, EventArgs e)
		{
			// The timer is killed before pressing, so each deferred press fires its tick only
			// once.
			KillPressedTimer();
			Pressed = true;
		}

		private void UpdateBackground()
		{
			base.BackColor = _pressed ? _pressedBackColor : _normalBackColor;
			base.BackgroundGradient = _pressed ? null : _normalBackgroundGradient;
			// If no pressed image is set, a press leaves the base with no image, so the pressed
			// color alone shows.
			base.BackgroundImage = _pressed ? _pressedBackgroundImage : _normalBackgroundImage;

			if (!_suspended)
				Refresh();
		}

		private void UpdateBorder()
		{
			// Focused wins over pressed, and pressed wins over normal: a panel both focused and
			// pressed uses the focused color and thickness.
			base.BorderColor = Focused ? _focusedBorderColor : (Pressed ? _pressedBorderColor : _normalBorderColor);
			int thickness = Focused ? _focusedBorderThickness : (Pressed ? _pressedBorderThickness : _normalBorderThickness);
			// With ScaleBorderThickness on, the chosen thickness passes through Display.ScaleX
			// before it reaches the base.
			base.BorderThickness = ScaleBorderThickness ? Display.ScaleX(thickness) : thickness;

			if (!_suspended)
				Refresh();
		}

		private void KillPressedTimer()
		{
			// Does nothing when no timer is pending, so mouse up and click may both call it.
			if (_pressedTimer != null)
			{
				_pressedTimer.Enabled = false;
				_pressedTimer = null;
			}
		}
	}
}
