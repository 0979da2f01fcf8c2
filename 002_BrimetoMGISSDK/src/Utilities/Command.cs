/*
 * Represents an action such as a menu entry. It holds a key, text, a description, checked and
 * enabled flags, images, child commands and an optional delegate that Execute runs. The Text,
 * Description, Checked and Enabled setters raise their change event only when the value really
 * changes, and listeners such as CommandMenuItem mirror that state. Key can be set only through a
 * constructor.
 */
using System;
using System.Collections.Generic;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Utilities
{
    using System;
    using System.Collections.Generic;

    public class Command : ICommand
    {
        /// <summary>
        /// Every constructor chains to the three-argument one, so the image and child lists always
        /// start as empty lists.
        /// </summary>
        public Command()
            : this(string.Empty, string.Empty, null)
        {
        }

        public Command(string text)
            : this(string.Empty, text, null)
        {
        }

        public Command(string text, MethodInvoker executeDelegate)
            : this(string.Empty, text, executeDelegate)
        {
        }

        public Command(string key, string text)
            : this(key, text, null)
        {
        }

        #region Class Construct

        private string _key = string.Empty;
        private string _text = string.Empty;
        private string _description = string.Empty;
        private bool _checked = false;
        /// <summary>
        /// Commands start enabled and unchecked, with empty text and description unless a
        /// constructor supplies text.
        /// </summary>
        private bool _enabled = true;

        /// <summary>
        /// When this is null, Execute does nothing.
        /// </summary>
        private MethodInvoker _executeDelegate;
        private List<System.Drawing.Image> _images;
        List<ICommand> _children;

        public Command(string key, string text, MethodInvoker executeDelegate)
        {
            _key = key;
            _text = text;
            _executeDelegate = executeDelegate;

            _images = new List<System.Drawing.Image>();
            _children = new List<ICommand>();
        }

        /// <summary>
        /// This property can only be written, so the delegate can be replaced after construction
        /// but not read back.
        /// </summary>
        public MethodInvoker ExecuteDelegate
        {
            set { _executeDelegate = value; }
        }

        /// <summary>
        /// The order of adding matters, because both GetImage overloads return only the first image
        /// added.
        /// </summary>
        public void AddImage(System.Drawing.Image image)
        {
            _images.Add(image);
        }

        public void AddChild(ICommand childCommand)
        {
            _children.Add(childCommand);
        }

        public override string ToString()
        {
            return _text;
        }

        #endregion Class Construct

        #region ICommand Members

        #region Change Events

        /// <summary>
        /// Text has been updated
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Description has been updated
        /// </summary>
        public event EventHandler DescriptionChanged;

        /// <summary>
        /// Checked has been updated
        /// </summary>
        public event EventHandler CheckedChanged;

        /// <summary>
        /// Enabled has been updated
        /// </summary>
        public event EventHandler EnabledChanged;

        #endregion Change Events

        #region ICommand Properties

        public virtual string Key
        {
            get { return _key; }
        }

        public virtual string Text
        {
            get { return _text; }
            set
            {
                // Setting the same string again raises no TextChanged. Only a real change notifies
                // listeners.
                if (_text != value)
                {
                    _text = value;
                    if (TextChanged != null)
                        TextChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual string Description
        {
            get { return _description; }
            set 
            {
                if (_description != value)
                {
                    _description = value;
                    if (DescriptionChanged != null)
                        DescriptionChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual bool Checked
        {
            get { return _checked; }
            set 
            {
                if (_checked != value)
                {
                    _checked = value;
                    if (CheckedChanged != null)
                        CheckedChanged(this, EventArgs.Empty);
                } 
            }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set 
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    if (EnabledChanged != null)
                        EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion ICommand Properties

        public virtual System.Drawing.Image GetImage()
        {
            if (_images.Count > 0)
                return _images[0];

            return null;
        }

        /// <summary>
        /// The requested size is not used; this gives the same first image as the overload without
        /// arguments.
        /// </summary>
        public virtual System.Drawing.Image GetImage(System.Drawing.Size size)
        {
            if (_images.Count > 0)
                return _images[0];

            return null;
        }

        /// <summary>
        /// The setter replaces the whole list, and AddChild then adds to the new list. Setting it
        /// to null makes AddChild throw.
        /// </summary>
        public virtual List<ICommand> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        /// <summary>
        /// Derived commands can override this to refresh Enabled or Checked. Their setters raise
        /// the change events.
        /// </summary>
        public virtual void UpdateState()
        {
            // Does nothing by default, override to update state
        }

        public virtual void Execute()
        {
            if (_executeDelegate != null)
                _executeDelegate();
        }

        #endregion ICommand Members
    }
}
