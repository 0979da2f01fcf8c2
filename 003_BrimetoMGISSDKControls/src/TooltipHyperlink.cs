namespace Brimeto.MGISSDK.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Brimeto.MGISSDK.Utilities;

    public class TooltipCallbackEventArgs : System.EventArgs
    {
        /// <summary>
        /// Carries the click position that is handed to the link's callback.
        /// </summary>
        public TooltipCallbackEventArgs(Point referencePoint)
        {
            this.ReferencePoint = referencePoint;
        }

        public Point ReferencePoint { get; set; }
    }

    /// <summary>
    /// Controls a user hyperlink that appears at the bottom of the tooltip
    /// </summary>
    internal class TooltipHyperlink
    {
        #region Private Fields

        // The text to be used in the hyperlink.
        private string _text;

        // The image to be used next to the hyperlink
        private int _imageIndex = -1;

        // The rectangle that represents where the hyperlink can be clicked
        private Rectangle _textRect;

        // The callback function to execute when the link is clicked
        private TooltipCallbackEventHandler _callback;

        // The command that is executed when the link is clicked by the user
        private ICommand _command;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public TooltipHyperlink(string text, TooltipCallbackEventHandler callback)
            : this(text, callback, -1)
        {
        }

        /// <summary>
        /// Alternate constructor with an image index
        /// </summary>
        public TooltipHyperlink(string text, TooltipCallbackEventHandler callback, int imageIndex)
        {
            this._text = text;
            this._callback = callback;
            this._command = null;            
            // An image index of -1 means no image. The shorter constructors pass this value.
            this._imageIndex = imageIndex;
        }

        /// <summary>
        /// Command constructor
        /// </summary>
        public TooltipHyperlink(ICommand command)
            : this(command, -1)
        {
        }

        /// <summary>
        /// Command with image index constructor
        /// </summary>
        public TooltipHyperlink(ICommand command, int imageIndex)
        {
            // The link text is copied from the command once, here. Later changes to the command's
            // text do not reach the link, and a null command throws at this line.
            this._text = command.Text;
            this._callback = null;
            this._command = command;
            this._imageIndex = imageIndex;
        }

        #endregion

        #region Public Properties

        public string Text
        {
            get
            {
                return _text;
            }
        }

        public int ImageIndex
        {
            get
            {
                return _imageIndex;
            }
        }

        /// <summary>
        /// Stays empty until the owner sets it. It is only stored here, so the owner must keep it
        /// in step with where the link is drawn.
        /// </summary>
        public Rectangle TextRect
        {
            get
            {
                return _textRect;
            }

            set
            {
                _textRect = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the click action. The callback wins when both are set, and nothing happens when
        /// neither is set. The constructors only ever set one of them.
        /// </summary>
        public void ExecuteCallback(Tooltip sender, Point referencePoint)
        {
            if (_callback != null)
            {
                _callback(sender, new TooltipCallbackEventArgs(referencePoint));
            }
            else if (_command != null)
            {
                _command.Execute();
            }
        }

        #endregion
    }
}
