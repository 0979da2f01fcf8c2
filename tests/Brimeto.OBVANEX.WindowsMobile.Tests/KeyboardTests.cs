/*
 * Drives the alphabetic on-screen keyboard through hit tests and key down/up calls, and a keyboard
 * panel through simulated taps. The tests check that taps type into the focused box, that shift
 * applies to a single key, that disabled keys are never hit, and that caps lock reads and changes
 * the system key state. Caps lock is state of the whole machine, so the test that toggles it
 * restores it in a finally block.
 */
using System.Drawing;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Keyboard;
using Brimeto.OBVANEX.WindowsMobile.Dialog;
using Xunit;

// Forms and focus are shared by the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.OBVANEX.WindowsMobile.Tests
{
    public class KeyboardTests
    {
        private class TappablePanel : KeyboardPanel
        {
            public void Tap(Point p)
            {
                // Calls the panel's protected handlers directly, with a left press and release at
                // the same point.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        private static Point Centre(AlphaKeyboard keyboard, byte keyCode)
        {
            // Returns the centre of the first key with this code; a key at (10, 20) sized 24x30
            // gives (22, 35).
            Rectangle r = keyboard.Keys.Find(k => k.KeyCode == keyCode).KeyRect;
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        [Fact]
        public void TapsTypeIntoTheFocusedBoxWithShiftForOneKey()
        {
            // Key positions come from a separately built AlphaKeyboard, so the test depends on the
            // panel laying out its keys at the same rectangles.
            var keyboard = new AlphaKeyboard();
            using (var form = new Form { ClientSize = new Size(260, 240) })
            {
                var box = new TextBox { Dock = DockStyle.Top };
                var panel = new TappablePanel();
                form.Controls.Add(box);
                form.Controls.Add(panel);
                form.Show();
                panel.ShowKeyboard(false);
                box.Focus();
                System.Windows.Forms.Application.DoEvents();

                // Shift is set for the next key only. 'H' comes out upper case and 'I' lower case,
                // giving "Hi", and the focus must stay in the box after the taps.
                panel.ShiftForNextKey(true);
                panel.Tap(Centre(keyboard, (byte)'H'));
                panel.Tap(Centre(keyboard, (byte)'I'));
                System.Windows.Forms.Application.DoEvents();

                Assert.Equal("Hi", box.Text);
                Assert.True(box.Focused);
            }
        }

        [Fact]
        public void HitTestFindsTheKeyUnderThePointAndSkipsDisabledKeys()
        {
            var keyboard = new AlphaKeyboard();
            Rectangle q = keyboard.Keys.Find(k => k.KeyCode == 'Q').KeyRect;

            // A hit returns the key's rectangle and makes that key the current one.
            Assert.Equal(q, keyboard.KeysHitTest(new Point(q.X + 1, q.Y + 1)));
            Assert.Equal((byte)'Q', keyboard.CurrentKey.KeyCode);

            // A miss leaves the current key as it was.
            Assert.Null(keyboard.KeysHitTest(new Point(-5, -5)));
            Assert.Equal((byte)'Q', keyboard.CurrentKey.KeyCode);

            // The switch key (code 34) is disabled once the next keyboard is this one.
            keyboard.NextKeyboardToggleText = keyboard.ToggleText();
            Assert.Null(keyboard.KeysHitTest(Centre(keyboard, 34)));
            keyboard.KeyDown();
            // After a hit test that found nothing, KeyDown must not press the disabled key.
            Assert.False(keyboard.CurrentKey.Pressed);
            // It is enabled again once the next keyboard is another one.
            keyboard.NextKeyboardToggleText = "123";
            Assert.NotNull(keyboard.KeysHitTest(Centre(keyboard, 34)));
        }

        [Fact]
        public void ShiftTogglesOnEachTapAndCapsLockFollowsTheKeyState()
        {
            var keyboard = new AlphaKeyboard();
            Key shift = keyboard.Keys.Find(k => k.KeyCode == Native.VK_SHIFT);

            keyboard.KeysHitTest(Centre(keyboard, Native.VK_SHIFT));
            keyboard.KeyDown();
            Assert.True(keyboard.KeyUp());
            Assert.True(keyboard.ShiftKeyDown);
            Assert.True(shift.Pressed);

            // A second tap on shift cancels it before any letter is typed.
            keyboard.KeyDown();
            keyboard.KeyUp();
            Assert.False(keyboard.ShiftKeyDown);
            Assert.False(shift.Pressed);

            // Bit 0 of GetKeyState is the caps lock toggle. It is recorded so the test can check
            // the flip and put the state back.
            bool capsWasOn = (Native.GetKeyState(Native.VK_CAPSLOCK) & 1) != 0;
            keyboard.KeysHitTest(Centre(keyboard, Native.VK_CAPSLOCK));
            keyboard.KeyDown();
            keyboard.KeyUp();
            try
            {
                Assert.Equal(!capsWasOn, keyboard.CapsLockKeyDown);
                // A keyboard laid out afresh starts from the key state the tap changed.
                Assert.Equal(!capsWasOn, new AlphaKeyboard().CapsLockKeyDown);
            }
            finally
            {
                // Caps lock is still the current key, so a second tap here restores the machine's
                // original toggle even when an assertion failed.
                keyboard.KeyDown();
                keyboard.KeyUp();
            }
            Assert.Equal(capsWasOn, keyboard.CapsLockKeyDown);
        }
    }
}
