// Stand-in for Resco.UIElements.UITextBox: text drawn as an element, edited in a WinForms TextBox while focused.
using System;
using System.Drawing;
using System.Windows.Forms;
using Resco.Drawing;

namespace Resco.UIElements
{
    /// <summary>
    /// Text and selection live in fields until BeginEdit attaches a WinForms TextBox. From then on
    /// they are read from that box, until EndEdit copies them back and detaches it. Settings
    /// changed meanwhile are pushed into the box by UpdateEditor, and a MaxLength of zero becomes
    /// 32767. Painting draws only while no box is attached: DefaultText in grey when empty,
    /// otherwise one PasswordChar per character if one is set.
    /// </summary>
    public class UITextBox : UIControl
    {
        private string _text = string.Empty;
        private int _selectionStart, _selectionLength;
        private bool _multiline, _wordWrap = true;
        private char _passwordChar;
        private int _maxLength;

        /// <summary>
        /// The WinForms box the text is edited in while this element has the focus.
        /// </summary>
        internal TextBox Editor;

        public UITextBox()
        {
            BackColor = Color.White;
            BorderThickness = 1;
            Size = new Size(100, 22);
        }

        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;

        public bool AcceptsReturn { get; set; }

        /// <summary>
        /// Shown in grey while the box is empty and not being edited.
        /// </summary>
        public string DefaultText { get; set; }

        public override string Text
        {
            get { return Editor != null ? Editor.Text : _text; }
            set
            {
                _text = value ?? string.Empty;
                if (Editor != null && Editor.Text != _text)
                    Editor.Text = _text;
                Invalidate();
            }
        }

        public int MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; UpdateEditor(); }
        }

        public bool Multiline
        {
            get { return _multiline; }
            set { _multiline = value; UpdateEditor(); }
        }

        public bool WordWrap
        {
            get { return _wordWrap; }
            set { _wordWrap = value; UpdateEditor(); }
        }

        public char PasswordChar
        {
            get { return _passwordChar; }
            set { _passwordChar = value; UpdateEditor(); }
        }

        public int SelectionStart
        {
            get { return Editor != null ? Editor.SelectionStart : _selectionStart; }
            set { Select(value, SelectionLength); }
        }

        public int SelectionLength
        {
            get { return Editor != null ? Editor.SelectionLength : _selectionLength; }
            set { Select(SelectionStart, value); }
        }

        public void Select(int start, int length)
        {
            _selectionStart = Math.Max(0, Math.Min(start, Text.Length));
            _selectionLength = Math.Max(0, Math.Min(length, Text.Length - _selectionStart));
            if (Editor != null)
                Editor.Select(_selectionStart, _selectionLength);
        }

        /// <summary>
        /// Moves the focus to the next (or previous) focusable element of the same control.
        /// </summary>
        public void SelectNextControl(bool forward)
        {
            if (Host != null)
                Host.SelectNextElement(this, forward);
        }

        /// <summary>
        /// Copies the settings into the editor (when editing) and keeps its text here.
        /// </summary>
        internal void UpdateEditor()
        {
            if (Editor == null)
                return;
            Editor.Multiline = _multiline;
            Editor.WordWrap = _wordWrap;
            Editor.PasswordChar = _passwordChar;
            Editor.MaxLength = _maxLength > 0 ? _maxLength : 32767;
            Editor.AcceptsReturn = AcceptsReturn;
            Editor.Font = Font;
            Editor.ForeColor = ForeColor;
            Editor.BackColor = BackColor.A == 255 ? BackColor : Color.White;
        }

        internal void BeginEdit(TextBox editor)
        {
            Editor = editor;
            UpdateEditor();
            editor.Text = _text;
            editor.Select(Math.Min(_selectionStart, _text.Length), _selectionLength);
        }

        internal void EndEdit()
        {
            if (Editor == null)
                return;
            _text = Editor.Text;
            _selectionStart = Editor.SelectionStart;
            _selectionLength = Editor.SelectionLength;
            Editor = null;
            Invalidate();
        }

        internal void RaiseKeyUp(KeyEventArgs e)
        {
            if (KeyUp != null)
                KeyUp(this, e);
        }

        internal void RaiseKeyPress(KeyPressEventArgs e)
        {
            if (KeyPress != null)
                KeyPress(this, e);
        }

        protected override void OnPaint(UIPaintEventArgs e, Rectangle rect)
        {
            base.OnPaint(e, rect);
            if (Editor != null)
                return;
            string text = _text;
            Color color = Enabled ? ForeColor : Color.Gray;
            if (text.Length == 0)
            {
                text = DefaultText ?? string.Empty;
                color = Color.Gray;
            }
            else if (_passwordChar != 0)
            {
                text = new string(_passwordChar, text.Length);
            }
            var inner = Rectangle.Inflate(rect, -(BorderThickness + 2), -BorderThickness);
            using (var brush = new SolidBrush(color))
            using (var format = CreateFormat(Alignment.MiddleLeft, _multiline && _wordWrap))
            {
                if (_multiline)
                    format.LineAlignment = StringAlignment.Near;
                e.Graphics.DrawString(text, Font, brush, inner, format);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            EndEdit();
        }
    }
}
