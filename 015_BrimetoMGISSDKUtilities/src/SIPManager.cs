/*
 * Wraps the Windows CE soft input panel so callers can use it whether or not one can be created.
 * The constructor tries once to create an InputPanel. If that throws, the getters return an empty
 * rectangle, null or false, and the setters do nothing. The panel's own EnabledChanged is passed
 * on as this object's event, with this wrapper as the sender.
 */
using System;
using System.Drawing;
using Microsoft.WindowsCE.Forms;

namespace Brimeto.MGISSDK.Utilities
{
    public class SIPManager
    {
        private InputPanel _inputPanel;
        /// <summary>
        /// Set only in the constructor; every member that reads _inputPanel checks it first,
        /// because _inputPanel is null when this is false.
        /// </summary>
        private readonly bool _available;

        public event EventHandler EnabledChanged;

        public SIPManager()
        {
            try
            {
                _inputPanel = new InputPanel();
                _inputPanel.EnabledChanged += inputPanel_EnabledChanged;
                _available = true;
            }
            catch
            {
                _inputPanel = null;
                _available = false;
            }
        }

        /// <summary>
        /// Detaches the relay handler from the panel, but only when a panel was created.
        /// </summary>
        ~SIPManager()
        {
            if (_available)
                _inputPanel.EnabledChanged -= inputPanel_EnabledChanged;
        }

        private void inputPanel_EnabledChanged(object sender, EventArgs e)
        {
            if (EnabledChanged != null)
                EnabledChanged(this, new EventArgs());
        }
        
        public Rectangle Bounds
        {
            get { return _available ? _inputPanel.Bounds : Rectangle.Empty; }
        }

        public Rectangle VisibleDesktop
        {
            get { return _available ? _inputPanel.VisibleDesktop : Rectangle.Empty; }
        }

        public InputPanel.InputMethodCollection InputMethods
        {
            get { return _available ? _inputPanel.InputMethods : null; }
        }

        public InputMethod CurrentInputMethod
        {
            get { return _available ? _inputPanel.CurrentInputMethod : null; }
            set 
            { 
                if (_available)
                {
                    // If assigning the input method throws, the error is ignored and the previous
                    // input method stays current.
                    try
                    {
                        _inputPanel.CurrentInputMethod = value; 
                    }
                    catch
                    {
                    }
                }
            }
        }

        public bool Enabled
        {
            get { return _available ? _inputPanel.Enabled : false; }
            set 
            { 
                if (_available) _inputPanel.Enabled = value; 
            }
        }
    }
}
