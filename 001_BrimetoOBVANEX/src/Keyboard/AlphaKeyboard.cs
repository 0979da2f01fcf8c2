/*
 * Builds the on-screen letter keyboard in one of two arrangements and tracks its shift and
 * caps-lock toggles. The constructor and the Layout setter both run LayoutKeyboard, which calls
 * either the QWERTY builder or the alphabetical builder. Each builder replaces Keys with newly
 * positioned TextKey and ImageKey objects, placing them by moving a running x across each row.
 * KeyDown flips the shift or caps-lock flag when one of those keys is hit. KeyUp then copies the
 * flags onto those keys' Pressed state so they draw highlighted, and it clears shift after any
 * other key, so shift applies to one keystroke only.
 */
using System.Collections.Generic;
using System.Drawing;

using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Keyboard
{
    class AlphaKeyboard : Keyboard
    {
        const string _toggleText = "Abc";

        /// <summary>
        /// Keys are built at once, using whatever Layout the base class starts with.
        /// </summary>
        public AlphaKeyboard()
        {
            LayoutKeyboard();
        }
        /// <summary>
        /// Arms or disarms shift from outside a key press by setting both the shift key's drawn
        /// state and ShiftKeyDown, so the next non-shift key released through KeyUp clears it
        /// again. The Find result is used unchecked, which holds because both layouts contain a
        /// shift key.
        /// </summary>
        public override void ShiftForNextKey(bool shiftKey)
        {
            Key shiftKeyDef = Keys.Find(k => k.KeyCode == Native.VK_SHIFT);
            shiftKeyDef.Pressed = shiftKey;
            ShiftKeyDown = shiftKey; 
        }

        /// <summary>
        /// When a key is pressed
        /// </summary>
        public override void KeyDown()
        {
            base.KeyDown(); 

            // This snapshot is taken before the toggle below, so KeyUp can still report a change
            // on the press that turns shift off.
            ShiftKeyWasDown = ShiftKeyDown;
            if (CurrentKey != null)
            {
                if (CurrentKey.KeyCode == Native.VK_SHIFT)
                {
                    // Shift and caps lock toggle on each press instead of acting only while held.
                    ShiftKeyDown = !ShiftKeyDown;
                }
                else if (CurrentKey.KeyCode == Native.VK_CAPSLOCK)
                {
                    CapsLockKeyDown = !CapsLockKeyDown;
                }
            }
        }
        /// <summary>
        /// When a key is released
        /// </summary>
        /// <returns>Whether a key was actually pressed</returns>
        public override bool KeyUp()
        {
            bool ret = base.KeyUp();

            // This lookup is not null-checked either, since both layouts add a shift key.
            Key shiftKeyDef = Keys.Find(k => k.KeyCode == Native.VK_SHIFT);
            // Releasing shift itself keeps its toggled state, while releasing any other key, or
            // none, ends the one-shot shift. For example, press shift (on), then release 'A':
            // ShiftKeyDown becomes false and the shift key stops drawing pressed.
            if ((CurrentKey != null) && (CurrentKey.KeyCode == Native.VK_SHIFT))
            {
                shiftKeyDef.Pressed = ShiftKeyDown;
            }
            else
            {
                shiftKeyDef.Pressed = ShiftKeyDown = false;
            }

            Key capslockKeyDef = Keys.Find(k => k.KeyCode == Native.VK_CAPSLOCK);
            // The alphabetical layout has no caps-lock key, so Find returns null there.
            if (capslockKeyDef != null)
            {
                capslockKeyDef.Pressed = CapsLockKeyDown;
            }

            // With no current key, the result rests only on the flags and the base result; with a
            // key, hitting shift or caps lock also counts. For example, releasing caps lock that
            // just turned off, with shift off and the base returning false, still returns true.
            if (CurrentKey == null)
            {
                return ShiftKeyDown || ShiftKeyWasDown || ret || CapsLockKeyDown;
            }
            else
            {
                return ((CurrentKey.KeyCode == Native.VK_SHIFT) || (CurrentKey.KeyCode == Native.VK_CAPSLOCK) || ShiftKeyDown || ShiftKeyWasDown || ret || CapsLockKeyDown);
            }
        }
        public override string ToggleText()
        {
            return _toggleText;
        }

        public override KeyboardLayout Layout {
            get {
                return base.Layout;
            }
            // Changing the layout rebuilds every key, replacing the previous Key objects along
            // with their Pressed states.
            set {
                base.Layout = value;
                LayoutKeyboard();
            }
        }

        /// <summary>
        /// In the QWERTY arrangement there are three letter rows plus a control row, each key 23 by
        /// 30 design units with no gap (dx 0), and every value is passed through Display.ScaleX or
        /// ScaleY.
        /// </summary>
        private void LayoutQwertyKeyboard()
        {
            int x = Brimeto.MGISSDK.Utilities.Display.ScaleX(4);
            int y = Brimeto.MGISSDK.Utilities.Display.ScaleY(3);

            int width = Brimeto.MGISSDK.Utilities.Display.ScaleX(23);
            int height = Brimeto.MGISSDK.Utilities.Display.ScaleY(30);
            int dx = Brimeto.MGISSDK.Utilities.Display.ScaleX(0);

            // The old list is emptied before the new one replaces it at the end of the build.
            if (Keys != null) { Keys.Clear(); }

            //top row
            List<Key> kl = new List<Key>();
            // Each following key uses x += width + dx, which moves x before its rectangle is
            // built. In design units Q starts at 4, W at 27 and P at 4 + 9 × 23 = 211, ending at
            // 234.
            kl.Add(new TextKey(this, new Rectangle(x, y, width, height), (byte)'Q'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'W'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'E'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'R'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'T'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'Y'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'U'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'I'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'O'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'P'));

            //middle row
            kl.Add(new ImageKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(4), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(36), width, height),
                Native.VK_CAPSLOCK, _capsLockKeyBitmap, _capsLockKeyBitmapPressed));
            // The caps-lock key above resets x to 4 and y to 36, so A starts one key width in, at
            // 27.
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'A'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'S'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'D'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'F'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'G'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'H'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'J'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'K'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'L'));

            //bottom row
            kl.Add(new ImageKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(4), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(69), width * 3/2, height),
                Native.VK_SHIFT, _shiftKeyBitmap, _shiftKeyBitmapPressed));
            // The shift key is width * 3 / 2, worked as (width * 3) / 2 in integer math: 69 / 2 =
            // 34 in design units. That puts Z at 38 and M at 176, and backspace at 199, also 34
            // wide, ending at 233.
            kl.Add(new TextKey(this, new Rectangle(x += (width * 3/2) + dx, y, width, height), (byte)'Z'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'X'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'C'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'V'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'B'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'N'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'M'));
            kl.Add(new ImageKey(this, new Rectangle(x += (width + dx), y, width * 3/2, height),
                Native.VK_BACK, _backSpaceKeyBitmap, _backSpaceKeyBitmapPressed));

            //Special row
            kl.Add(new TextKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(4), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(102), width * 5/2, height), 
                (byte)'"', "", false, true));
            // The quote key above is width * 5 / 2 = 57 wide from x 4, so the left arrow is placed
            // at a fixed 61 (4 + 57) rather than by accumulation.
            kl.Add(new ImageKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(61), y, width, height),
                Native.VK_LEFT, _leftKeyBitmap, _leftKeyBitmapPressed));
            // The space bar spans three key slots (69 design units) starting at 84. The right
            // arrow follows at 153 and return at 176, whose width of 57 + dx ends it at 233, in
            // line with backspace.
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, 3 * (width + dx), height), (byte)' '));
            kl.Add(new ImageKey(this, new Rectangle(x += (3 * (width + dx)), y, width, height), 
                Native.VK_RIGHT, _rightKeyBitmap, _rightKeyBitmapPressed));
            kl.Add(new ImageKey(this, new Rectangle(x += (width + dx), y, width * 5/2 + dx, height),
                Native.VK_RETURN, _returnKeyBitmap, _returnKeyBitmapPressed));

            Keys = kl;

            // Seeds caps lock from the system's current key state, so the key shows a caps lock
            // that was already on before the keyboard was built. Any nonzero bit in the masked
            // result counts as on.
            CapsLockKeyDown = ((Native.GetKeyState(Native.VK_CAPSLOCK) & 4095) != 0);
            Key capslockKeyDef = Keys.Find(k => k.KeyCode == Native.VK_CAPSLOCK);
            capslockKeyDef.Pressed = CapsLockKeyDown;
        }
        /// <summary>
        /// In the alphabetical arrangement the letters sit in rows of six, each 37 by 25 design
        /// units with a 2-unit gap, followed by two control rows. No caps-lock key is included.
        /// </summary>
        private void LayoutAbcdefKeyboard()
        {
            int x = Brimeto.MGISSDK.Utilities.Display.ScaleX(3);
            int y = Brimeto.MGISSDK.Utilities.Display.ScaleY(6);

            int width = Brimeto.MGISSDK.Utilities.Display.ScaleX(37);
            int height = Brimeto.MGISSDK.Utilities.Display.ScaleY(25);
            int dx = Brimeto.MGISSDK.Utilities.Display.ScaleX(2);

            if (Keys != null) { Keys.Clear(); }

            //top row
            List<Key> kl = new List<Key>();
            // With a step of 39, A starts at 3 and F at 3 + 5 × 39 = 198. Each new row resets x to
            // 3 and moves y down 27, giving rows at 6, 33, 60, 87, 114 and 141.
            kl.Add(new TextKey(this, new Rectangle(x, y, width, height), (byte)'A'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'B'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'C'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'D'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'E'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'F'));
            kl.Add(new TextKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(3), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(33), width, height), (byte)'G'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'H'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'I'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'J'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'K'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'L'));
            kl.Add(new TextKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(3), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(60), width, height), (byte)'M'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'N'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'O'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'P'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'Q'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'R'));
            kl.Add(new TextKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(3), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(87), width, height), (byte)'S'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'T'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'U'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'V'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'W'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'X'));

            //middle row
            kl.Add(new ImageKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(3), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(114), width, height),
                Native.VK_SHIFT, _shiftKeyBitmap, _shiftKeyBitmapPressed));
            // Y skips one slot after shift (x = 3 + 2 × 39 = 81), and backspace skips another (Z
            // at 120, backspace at 198), so the row ends in line with F above.
            kl.Add(new TextKey(this, new Rectangle(x += 2 * (width + dx), y, width, height), (byte)'Y'));
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, width, height), (byte)'Z'));
            kl.Add(new ImageKey(this, new Rectangle(x += 2 * (width + dx), y, width, height),
                Native.VK_BACK, _backSpaceKeyBitmap, _backSpaceKeyBitmapPressed));

            //bottom row
            kl.Add(new TextKey(this, new Rectangle(x = Brimeto.MGISSDK.Utilities.Display.ScaleX(3), y = Brimeto.MGISSDK.Utilities.Display.ScaleY(141), width, height), 
                (byte)'"'));
            kl.Add(new ImageKey(this, new Rectangle(x += (width + dx), y, width, height),
                Native.VK_LEFT, _leftKeyBitmap, _leftKeyBitmapPressed));
            // The space bar at 81 is 2 × 37 + 2 = 76 wide, two slots minus the trailing gap. The
            // right arrow follows at 159 and return at 198.
            kl.Add(new TextKey(this, new Rectangle(x += (width + dx), y, 2 * width + dx, height), (byte)' '));
            kl.Add(new ImageKey(this, new Rectangle(x += (2 * (width + dx)), y, width, height), 
                Native.VK_RIGHT, _rightKeyBitmap, _rightKeyBitmapPressed));
            kl.Add(new ImageKey(this, new Rectangle(x += (width + dx), y, width, height),
                Native.VK_RETURN, _returnKeyBitmap, _returnKeyBitmapPressed));

            // Unlike the QWERTY builder, no caps-lock state is read here, because this layout has
            // no caps-lock key.
            Keys = kl;

        }
        /// <summary>
        /// Any Layout value other than these two leaves Keys as they were.
        /// </summary>
        private void LayoutKeyboard()
        {
            switch (Layout)
            {
                case KeyboardLayout.Qwerty:
                    LayoutQwertyKeyboard();
                    break;
                case KeyboardLayout.Abcdef:
                    LayoutAbcdefKeyboard();
                    break;
            }
        }
    }
}
