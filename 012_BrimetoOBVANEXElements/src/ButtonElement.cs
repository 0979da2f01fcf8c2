using System;

namespace Brimeto.OBVANEX.Elements
{
    /// <summary>
    /// Button element; colours apply only when CustomColors is true, which only the colour
    /// constructors set.
    /// </summary>
    public class ButtonElement : Element
    {
        #region Public Methods

        /// <summary>
        /// Center is zero, so a button built without an alignment centres by default.
        /// </summary>
        public enum Alignment
        {
            Center = 0,
            Left = 1,
            Right = 2,
        }

        #endregion Public Methods

        #region Public Properties

        public Alignment AlignmentValue { get; set; }

        #endregion Public Properties

        #region Public Properties

        /// <summary>
        /// Packed ARGB value with alpha in the top byte, for example 0xFF0000FF is opaque blue;
        /// zero when the caption-only constructor is used.
        /// </summary>
        public uint BackgroundColor { get; set; }

        #endregion Public Properties

        #region Public Properties

        public uint TextColor { get; set; }

        #endregion Public Properties
        #region Custom Colors Property

        /// <summary>
        /// Stays false for caption-only buttons, so BackgroundColor and TextColor of zero should
        /// not be read as black.
        /// </summary>
        private bool customColors = false;
        public bool CustomColors
        {
            get => customColors;
            set { customColors = value; }
        }
        #endregion Custom Colors Property
        #region Public Constructors

        /// <summary>
        /// Constructor for the Button Class
        /// </summary>
        /// <param name="caption">Button label</param>
        public ButtonElement(string caption)
            : base(caption)
        {
            //No logic needed - all done in the super class
        }

        /// <summary>
        /// Constructor for the Button Class
        /// </summary>
        /// <param name="caption">Button Label</param>
        /// <param name="background">Integer colour whose first two buts are alpha then R, G then B in hex</param>
        /// <param name="textColor">Integer colour whose first two buts are alpha then R, G then B in hex</param>
        public ButtonElement(string caption, uint background, uint textColor) : base(caption)
        {
            BackgroundColor = background;
            // Set alongside the colours so a colour of zero is still treated as deliberate.
            CustomColors = true;
            TextColor = textColor;
        }

        /// <summary>
        /// Constructor for the Button Class
        /// </summary>
        /// <param name="caption">Button Label</param>
        /// <param name="background">Integer colour whose first two buts are alpha then R, G then B in hex</param>
        /// <param name="textColor">Integer colour whose first two buts are alpha then R, G then B in hex</param>
        /// <param name="alignment">Alignment of the button on screen</param>
        public ButtonElement(string caption, uint background, uint textColor, Alignment alignment)
            : this(caption, background, textColor)
        {
            // The chained constructor has already applied the colours and CustomColors before
            // alignment is set.
            AlignmentValue = alignment;
        }

        /// <summary>
        /// Constructor for the Button Class
        /// </summary>
        /// <param name="caption">Button Label</param>
        /// <param name="clicked">Runs when the button is clicked</param>
        /// <param name="background">Integer colour whose first two buts are alpha then R, G then B in hex</param>
        /// <param name="textColor">Integer colour whose first two buts are alpha then R, G then B in hex</param>
        /// <param name="alignment">Alignment of the button on screen</param>
        public ButtonElement(string caption, EventHandler clicked, uint background, uint textColor, Alignment alignment)
            : this(caption, background, textColor, alignment)
        {
            Clicked += clicked;
        }

        #endregion Public Constructors
    }
}
