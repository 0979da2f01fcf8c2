// Stand-in for Microsoft.WindowsCE.Forms.InputPanel: the soft keyboard, as a strip along the bottom of the primary screen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        /// <summary>
        /// Height of the keyboard strip in pixels.
        /// </summary>
        public const int PanelHeight = 80;

        private static readonly InputMethodCollection _inputMethods = new InputMethodCollection(new InputMethod("Keyboard"));
        private InputMethod _currentInputMethod = _inputMethods[0];
        private bool _enabled;

        public event EventHandler EnabledChanged;

        /// <summary>
        /// Gets or sets whether the keyboard is shown.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets where the keyboard is drawn: the bottom strip of the primary screen.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                return new Rectangle(screen.Left, screen.Bottom - PanelHeight, screen.Width, PanelHeight);
            }
        }

        /// <summary>
        /// Gets the part of the work area the keyboard leaves free.
        /// </summary>
        public Rectangle VisibleDesktop
        {
            get
            {
                Rectangle work = Screen.PrimaryScreen.WorkingArea;
                if (_enabled)
                    work.Height = Math.Max(0, Math.Min(work.Bottom, Bounds.Top) - work.Top);
                return work;
            }
        }

        public InputMethodCollection InputMethods
        {
            get { return _inputMethods; }
        }

        /// <summary>
        /// Gets or sets the input method; one not among InputMethods is refused.
        /// </summary>
        public InputMethod CurrentInputMethod
        {
            get { return _currentInputMethod; }
            set
            {
                if (!_inputMethods.Contains(value))
                    throw new ArgumentException("Unknown input method");
                _currentInputMethod = value;
            }
        }

        public class InputMethodCollection
        {
            private readonly InputMethod[] _methods;

            internal InputMethodCollection(params InputMethod[] methods)
            {
                _methods = methods;
            }

            public InputMethod this[int index] { get { return _methods[index]; } }

            internal bool Contains(InputMethod method)
            {
                return Array.IndexOf(_methods, method) >= 0;
            }
        }
    }
}
