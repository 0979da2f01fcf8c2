/*
 * Abstract base for an on-screen keyboard whose subclasses fill Keys; a static constructor loads
 * the shared special-key images once for every instance. Touch handling runs in order: KeysHitTest
 * picks the current key from a point, KeyDown marks it pressed, and KeyUp clears all pressed flags
 * and then either raises the toggle event or presses the key. DrawKeyboard repaints only keys
 * inside the clip area, using the shift and caps lock state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.WindowsMobile;
using System.Reflection;
using System.Windows.Forms;

namespace Brimeto.OBVANEX.Keyboard
{
	public abstract class Keyboard
	{
		//---Members---//
		private bool _enabled = true;
		private Key _currentKey;
		private string _nextKeyboardToggleText = string.Empty;

		//---Static Members---//
		protected static Image _shiftKeyBitmap;
		protected static Image _capsLockKeyBitmap;
		protected static Image _backSpaceKeyBitmap;
		protected static Image _returnKeyBitmap;
		protected static Image _leftKeyBitmap;
		protected static Image _rightKeyBitmap;
		protected static Image _shiftKeyBitmapPressed;
		protected static Image _capsLockKeyBitmapPressed;
		protected static Image _backSpaceKeyBitmapPressed;
		protected static Image _returnKeyBitmapPressed;
		protected static Image _leftKeyBitmapPressed;
		protected static Image _rightKeyBitmapPressed;

		//---Event for getting notified when toggeling key is pressed---//
		public delegate void ToggleEventHandler(object o, EventArgs e);

		//---Static Constructor---//
		static Keyboard()
		{
			//Loading Shift, CapsLock, Backspace, Return, Left and Right Key bitmaps
			ResourceHelper reshelper = new ResourceHelper(System.Reflection.Assembly.GetExecutingAssembly(), ResourceNamespace.Namespace_96DPI, ResourceNamespace.Namespace_192DPI);
			// Both strips are cut into 26 by 26 images scaled to the display, so each strip must
			// hold at least six images or the indexing below throws.
			Size size = new Size(Display.ScaleX(26), Display.ScaleY(26));
			ImageList normalImageList = reshelper.CreateImageList(size, "KeyboardKeys.png");
			ImageList pressedImageList = reshelper.CreateImageList(size, "KeyboardKeysPressed.png");
			_shiftKeyBitmap = normalImageList.Images[0];
			_capsLockKeyBitmap = normalImageList.Images[1];
			_backSpaceKeyBitmap = normalImageList.Images[2];
			_returnKeyBitmap = normalImageList.Images[3];
			_leftKeyBitmap = normalImageList.Images[4];
			_rightKeyBitmap = normalImageList.Images[5];

			// Pressed images use the same index order as the normal ones: shift, caps lock,
			// backspace, return, left, right.
			_shiftKeyBitmapPressed = pressedImageList.Images[0];
			_capsLockKeyBitmapPressed = pressedImageList.Images[1];
			_backSpaceKeyBitmapPressed = pressedImageList.Images[2];
			_returnKeyBitmapPressed = pressedImageList.Images[3];
			_leftKeyBitmapPressed = pressedImageList.Images[4];
			_rightKeyBitmapPressed = pressedImageList.Images[5];
		}

		//---Properties---//

		public Key CurrentKey
		{
			get { return _currentKey; }
		}
		public bool CapsLockKeyDown { get; set; }
		public bool ShiftKeyDown { get; set; }
		public bool ShiftKeyWasDown { get; set; }

		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
			}
		}

		public List<Key> Keys { get; protected set; }

		public virtual string NextKeyboardToggleText
		{
			get { return _nextKeyboardToggleText; }
			set
			{
				_nextKeyboardToggleText = value;
				// While the toggle text equals what ToggleText() returns, the key with code 34 is
				// disabled, and it is enabled again otherwise; Keys must already be set or Find
				// throws.
				Key key = Keys.Find(
					delegate(Key k)
					{
						return k.KeyCode == 34;
					}
					);
				if (key != null)
				{
					// For example, if ToggleText returns "123" and the toggle text is set to
					// "123", key 34 is disabled; setting "ABC" enables it again.
					key.Enabled = _nextKeyboardToggleText != ToggleText();
				}
			}
		}

		public virtual KeyboardLayout Layout { get; set; }

		//--- Methods---//

		public  event ToggleEventHandler _toggleEvent;

		public virtual void ShiftForNextKey(bool shiftKey) { }
 

		//---to draw the presses images for keys---//
		public virtual void KeyDown()
		{
			if (_currentKey != null && _currentKey.Enabled == true)
				_currentKey.Pressed = true;
		}

		public virtual bool KeyUp()
		{
			bool returnVal = false;
			// Every key is released, not only the current one, so a key pressed before the hit
			// test moved to another key does not stay drawn as pressed.
			foreach (Key key in Keys)
			{
				if (key.Pressed)
					key.Pressed = false;
			}
			if (_currentKey != null && _currentKey.Enabled == true)
			{
				// Codes 34 and 33 switch keyboards instead of typing, and returning true tells the
				// caller a toggle happened. The method returns false when there is no enabled
				// current key.
				if (_currentKey.KeyCode == 34 ||
					_currentKey.KeyCode == 33)
				{
					if (_toggleEvent != null)
						_toggleEvent(this, new EventArgs());
					returnVal = true;
				}
				else
				{
					_currentKey.PressKey(ShiftKeyDown);
				}
			}
			return returnVal;
		}

		public virtual string ToggleText()
		{
			return string.Empty;
		}

		public Rectangle? KeysHitTest(Point pt)
		{
			foreach (Key key in Keys)
			{
				// The first key containing the point wins and becomes current even when disabled;
				// a disabled hit then stops the search and returns null. When nothing is hit, the
				// previous current key is kept.
				if (key.KeyRect.Contains(pt.X, pt.Y))
				{
					_currentKey = key;
					if (_currentKey.Enabled == true)
					{
						return key.KeyRect;
					}
					else
					{
						break;
					}
				}
				
			}
			return null;
		}

		public void DrawKeyboard(Graphics g, Control parent, Rectangle clipRect)  
		{
			// A null Keys draws nothing here, but KeysHitTest and KeyUp would throw.
			if (Keys != null)
			{
				foreach (Key key in Keys)
				{
					if (key.KeyRect.IntersectsWith(clipRect))
					{
						// Shift and caps lock together cancel out, so keys are drawn unshifted;
						// either one alone draws them shifted.
						if (ShiftKeyDown && CapsLockKeyDown)
						{
							key.Draw(g, false);
						}
						else
						{
							key.Draw(g, ShiftKeyDown || CapsLockKeyDown);
						}
					}
				}
			}
		}

   }
}
