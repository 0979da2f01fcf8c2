using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Keyboard and mouse input for the on-screen keyboard and tooltips: keys go to the focused
    /// control, taps to the control under a screen point.
    /// </summary>
    public static class Native
    {
        public const byte VK_BACK = 0x08;
        public const byte VK_RETURN = 0x0D;
        public const byte VK_SHIFT = 0x10;
        public const byte VK_CAPSLOCK = 0x14;
        public const byte VK_SPACE = 0x20;
        public const byte VK_LEFT = 0x25;
        public const byte VK_RIGHT = 0x27;

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_CHAR = 0x0102;

        // Caps lock as set through this class: bit 0 of GetKeyState is the toggle.
        private static bool _capsLock;

        // Keys other than letters and digits, as typed unshifted and shifted (US layout).
        private static readonly Dictionary<byte, string[]> _symbols = new Dictionary<byte, string[]>
        {
            {VK_SPACE, new[] {" ", " "}},
            {0xBA, new[] {";", ":"}}, {0xBB, new[] {"=", "+"}}, {0xBC, new[] {",", "<"}},
            {0xBD, new[] {"-", "_"}}, {0xBE, new[] {".", ">"}}, {0xBF, new[] {"/", "?"}},
            {0xC0, new[] {"`", "~"}}, {0xDB, new[] {"[", "{"}}, {0xDC, new[] {"\\", "|"}},
            {0xDD, new[] {"]", "}"}}, {0xDE, new[] {"'", "\""}},
        };
        private const string _shiftedDigits = ")!@#$%^&*(";

        /// <summary>
        /// Sends a key press (down and up) to the focused control.
        /// </summary>
        public static void SendKey(byte keyCode)
        {
            Send(keyCode, false);
        }

        /// <summary>
        /// Sends a key press with shift held to the focused control.
        /// </summary>
        public static void ShiftSendKey(byte keyCode)
        {
            Send(keyCode, true);
        }

        /// <summary>
        /// Gets the state of a key: bit 0 is set while a toggle key (caps lock) is on.
        /// </summary>
        public static short GetKeyState(int keyCode)
        {
            return (short)(keyCode == VK_CAPSLOCK && _capsLock ? 1 : 0);
        }

        /// <summary>
        /// Presses the mouse button at a screen point, on the control under it.
        /// </summary>
        public static void MouseDown(Point screenPoint)
        {
            Control control;
            Point point = ControlAt(screenPoint, out control);
            if (control != null)
                Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
        }

        /// <summary>
        /// Releases the mouse button at a screen point, on the control under it, which clicks it.
        /// </summary>
        public static void MouseUp(Point screenPoint)
        {
            Control control;
            Point point = ControlAt(screenPoint, out control);
            if (control == null)
                return;
            var args = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
            Raise(control, "OnClick", args);
            Raise(control, "OnMouseClick", args);
            Raise(control, "OnMouseUp", args);
        }

        /// <summary>
        /// The character the key types, or null for keys that only move or change state.
        /// </summary>
        internal static char? KeyChar(byte keyCode, bool shift)
        {
            switch (keyCode)
            {
                case VK_BACK: return '\b';
                case VK_RETURN: return '\r';
            }
            if (keyCode >= 'A' && keyCode <= 'Z')
                return shift != _capsLock ? (char)keyCode : char.ToLowerInvariant((char)keyCode);
            if (keyCode >= '0' && keyCode <= '9')
                return shift ? _shiftedDigits[keyCode - '0'] : (char)keyCode;
            if (_symbols.ContainsKey(keyCode))
                return _symbols[keyCode][shift ? 1 : 0][0];
            return null;
        }

        /// <summary>
        /// Hands the focused control the messages a key press makes: key down, the typed
        /// character if any, key up.
        /// </summary>
        private static void Send(byte keyCode, bool shift)
        {
            if (keyCode == VK_CAPSLOCK)
                _capsLock = !_capsLock;
            Control control = FocusedControl();
            if (control == null)
                return;
            Deliver(control, WM_KEYDOWN, keyCode);
            char? keyChar = KeyChar(keyCode, shift);
            if (keyChar != null)
                Deliver(control, WM_CHAR, keyChar.Value);
            Deliver(control, WM_KEYUP, keyCode);
        }

        private static Control FocusedControl()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (!form.ContainsFocus)
                    continue;
                Control control = form;
                while (!control.Focused)
                {
                    Control inner = null;
                    foreach (Control child in control.Controls)
                    {
                        if (child.ContainsFocus)
                            inner = child;
                    }
                    if (inner == null)
                        break;
                    control = inner;
                }
                return control;
            }
            return null;
        }

        private static void Deliver(Control control, int msg, int wParam)
        {
            object[] args = { Message.Create(control.Handle, msg, (IntPtr)wParam, IntPtr.Zero) };
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, args);
        }

        private static Point ControlAt(Point screenPoint, out Control control)
        {
            control = null;
            foreach (Form form in Application.OpenForms)
            {
                if (form.Visible && form.Bounds.Contains(screenPoint))
                    control = form;
            }
            if (control == null)
                return Point.Empty;
            Control child;
            while ((child = control.GetChildAtPoint(control.PointToClient(screenPoint))) != null)
                control = child;
            return control.PointToClient(screenPoint);
        }

        private static void Raise(Control control, string method, EventArgs args)
        {
            MethodInfo handler = typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args is MouseEventArgs && method != "OnClick" ? typeof(MouseEventArgs) : typeof(EventArgs) }, null);
            if (handler != null)
                handler.Invoke(control, new object[] { args });
        }
    }
}
