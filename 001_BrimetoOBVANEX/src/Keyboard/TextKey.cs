using System.Drawing;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Keyboard
{
    /// <summary>
    /// A key drawn with a label over the standard key face: its own text when given, the
    /// keyboard's toggle text for the keyboard-switch codes 33 and 34, else its character, in
    /// lower case unless shifted.
    /// </summary>
    class TextKey : Key
    {
        public TextKey(Keyboard keyboard, Rectangle rect, byte keyCode)
            : this(keyboard, rect, keyCode, null, false, false)
        {
        }

        public TextKey(Keyboard keyboard, Rectangle rect, byte keyCode, string text, bool smallFont, bool alwaysShifted)
        {
            Keyboard = keyboard;
            KeyRect = rect;
            KeyCode = keyCode;
            Text = text;
            SmallFont = smallFont;
            AlwaysShifted = alwaysShifted;
            KeyColorScheme = new FormButtonScheme();
        }

        public string Text
        {
            get;
            private set;
        }

        public bool SmallFont
        {
            get;
            private set;
        }

        public string GetLabel(bool shiftKeyDown)
        {
            if (!string.IsNullOrEmpty(Text))
                return Text;
            if (KeyCode == 33 || KeyCode == 34)
                return Keyboard.NextKeyboardToggleText;
            string label = ((char)KeyCode).ToString();
            return shiftKeyDown ? label.ToUpperInvariant() : label.ToLowerInvariant();
        }

        public override void Draw(Graphics g, bool shiftKeyDown)
        {
            base.Draw(g, shiftKeyDown);

            string label = GetLabel(shiftKeyDown);
            if (string.IsNullOrEmpty(label))
                return;
            using (Brush brush = new SolidBrush(Enabled ? Color.Black : Color.Gray))
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.DrawString(label, SmallFont ? _fontSmall : _font, brush, KeyRect, format);
            }
        }
    }
}
