/*
 * A form element for a position that shows a title, a status icon and a status line, and
 * optionally a square button beside them that raises CaptureOffsetClicked. Its own Value is always
 * null and writes to it are ignored. The title, status text, bitmap and boldness are kept in
 * fields and pushed to the child controls only once CreateElementContent has built them, so they
 * can be set before or after the content exists. AllowOffsetCapture, by contrast, is read only
 * while the content is built. With offset capture on, the default frame is replaced by an inner
 * bordered panel whose taps call OnClick, while the button's taps go to the event.
 */
using System;
using System.Drawing;
using Resco.Drawing;
using Resco.UIElements;
using Resco.UIElements.Controls;
using Brimeto.MGISSDK.DataStore.Configuration;
using Brimeto.MGISSDK.Utilities;
using Resco.UIElements.Predesigned;
using System.Reflection;
using Brimeto.OBVANEX.WindowsMobile;
using Brimeto.OBVANEX.WindowsMobile.Application;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class PositionElement : Element
    {
        #region Constructors

        public PositionElement()
            : base(string.Empty)
        {
            // Base text is empty; the title is shown through TitleText and its label instead.
            IsPositionElement = true;
        }
        
        #endregion // Constructor

        #region Fields

        private string _titleText;
        private string _statusText;
        private Bitmap _statusBitmap;
        private UILabel _titleLabel;
        private UILabel _statusLabel;
        private UIImage _statusImage;
        private bool _isStatusBold;
        /// <summary>
        /// Backing delegate for CaptureOffsetClicked; it stays null until a handler subscribes.
        /// </summary>
        private event EventHandler _captureOffsetClicked;

        #endregion // Fields

        #region Override Methods

        /// <summary>
        /// Always reads null and discards writes, so this element holds no value of its own.
        /// </summary>
        public override object Value { get { return null; } set { } }
        
        #endregion // Override Methods
        
       #region Properties

        // When true the status appears green and bold instead of gray
        public bool IsStatusBold
        {
            get
            {
                return _isStatusBold;
            }
            set
            {
                _isStatusBold = value;
                // Before CreateElementContent runs the label is null, so only the field is stored
                // and the content build applies it later; the other property setters below follow
                // the same rule.
                if (_statusLabel != null)
                {
                    _statusLabel.ForeColor = _isStatusBold ? 
                        Color.Green : Color.Gray;
                    _statusLabel.Font = _isStatusBold ? DialogLayout.SmallBoldFont : DialogLayout.SmallRegularFont;
                }
            }
        }

        public string TitleText
        {
            get
            {
                return _titleText;
            }
            set
            {
                _titleText = value;
                if (_titleLabel != null)
                {
                    _titleLabel.Text = _titleText;
                }
            }
        }

        public string StatusText
        {
            get
            {
                return _statusText;
            }
            set
            {
                _statusText = value;
                if (_statusLabel != null)
                {
                    _statusLabel.Text = _statusText;
                }
            }
        }

        public Bitmap StatusBitmap
        {
            get
            {
                return _statusBitmap;
            }
            set
            {
                _statusBitmap = value;
                if (_statusImage != null)
                {
                    _statusImage.Image = _statusBitmap;
                }
            }
        }

        /// <summary>
        /// Read only inside CreateElementContent, so it has an effect only when set before the
        /// content is built.
        /// </summary>
        public bool AllowOffsetCapture { get; set;}

        #endregion // Properties

        #region Events

        /// <summary>
        /// Explicit accessors over the private delegate; handlers receive the capture button as the
        /// sender.
        /// </summary>
        public event EventHandler CaptureOffsetClicked
        {
            add
            {
                _captureOffsetClicked += value;
            }

            remove
            {
                _captureOffsetClicked -= value; 
            }
        }

        #endregion // Events

        #region Element Creation

        /// <summary>
        /// Configure internals of the view. This method is in effect for the life of the element and cannot be changed
        /// </summary>
        /// <param name="contentPanel"></param>
        protected override void CreateElementContent(UIPanel contentPanel)
        {
            // Without offset capture, everything goes straight into contentPanel. With it, an
            // inner panel 36 pixels narrower, shifted right by the frame margin and drawn with its
            // own border, holds the labels; for example, a 200-wide content panel gives a 164-wide
            // inner panel.
            var internalContentPanel = contentPanel;
            if (AllowOffsetCapture)
            {
                // reduce the width by the width of the button
                internalContentPanel = new UIPanel
                                           {
                                               AutoSize = false,
                                               Location = new Point(DialogLayout.ElementFrameTotalXMargin, 0),
                                               Height = contentPanel.Height,
                                               Width = contentPanel.Width - 36, 
                                               BorderColor = ColorScheme.ElementBorder,
                                               BorderThickness = DialogLayout.ElementBorderThickness,
                                           };
                // Taps on the inner panel are forwarded to the element's OnClick.
                internalContentPanel.Click += mainPanel_Click;
            }

            _titleLabel = AddLabelToPanel(internalContentPanel);        // child index 0
            _titleLabel.Text = _titleText;
            _titleLabel.Font = DialogLayout.SmallBoldFont;

            _statusImage = AddIconToPanel(internalContentPanel, _statusBitmap);    //child index 1

            // The status text sits at x 40 with capture on and at x 80 without, at y 8, in a fixed
            // 100x16 box. It ignores hits, so taps reach the panel beneath.
            _statusLabel = new UILabel
                               {
                                   Font = _isStatusBold ? DialogLayout.SmallBoldFont : DialogLayout.SmallRegularFont,
                                   ForeColor = _isStatusBold ? ColorScheme.PositionElementCollected : ColorScheme.PositionElementNotCollected,
                                   AutoSize = false,
                                   Size = new Size(100, 16),
                                   Location = new Point(AllowOffsetCapture ? 40 : 80, 8),
                                   HorizontalAlignment = HAlignment.Left,
                                   VerticalAlignment = VAlignment.Top,
                                   TextAlignment = Alignment.MiddleLeft,
                                   Text = _statusText,
                                   IsHitTestVisible = false,    // ignore clicks
                               };  



            // The gradient goes on whichever panel holds the labels.
            internalContentPanel.BackgroundGradient = new GradientColor(ColorScheme.ElementBackgroundStart, ColorScheme.ElementBackgroundEnd, FillDirection.DownwardDiagonal);
            internalContentPanel.Children.Add(_statusLabel);

            if (AllowOffsetCapture)
            {
                ShowElementFrame = false; // prevent default element frame from drawing blue line
                contentPanel.Children.Add(internalContentPanel);
                // Width is set again after the panel is added to its parent, keeping it 36 less
                // than the content width.
                internalContentPanel.Width = contentPanel.Width - 36;
                // The content panel then widens by the frame margin, since the inner panel starts
                // that far in.
                contentPanel.Width += DialogLayout.ElementFrameTotalXMargin;

                // Add the button for accessing the impericeter
                var captureOffsetButton = new UIClickablePanel();
                // The button is added to the panel before it is configured; its click handler is
                // wired last.
                contentPanel.Children.Add(captureOffsetButton);


                // Loads the image from this assembly, choosing between the 96 and 192 DPI resource
                // namespaces.
                var resourceHelper = new ResourceHelper(Assembly.GetExecutingAssembly(), ResourceNamespace.Namespace_96DPI, ResourceNamespace.Namespace_192DPI);
                var faroCamLogo = resourceHelper.GetAlphaImageResource("ic_laser_form.png");
                var faroCamSize = faroCamLogo.Size;

                // The alphaimage is added to the captureOffsetButton's panel, which is wider than 14px.
                // Even though the alphaImage has a smaller size, the horizonal and vertical alignment
                // treat the size of the parent panel as the objective.
                // So set the alignment at left-center, set the horizontal margin to 4 and width to 14 (half of 27px) still get AlphaImage 14x14 with 4px
                // to the left of the button. The VerticalAlignment must be set to center (not bottom) so the increased height (69 dips) doesn't push the button down more.
                var captureImage = new UIAlphaImage();
                captureOffsetButton.Children.Add(captureImage);
                captureImage.AutoSize = false;
                captureImage.AlphaImage = faroCamLogo;
                captureImage.IsHitTestVisible = false;
                // Shown at half the image's pixel size, 4 pixels from the button's left edge; for
                // example, a 28x28 image draws at 14x14.
                captureImage.Layout = new ElementLayout(HAlignment.Left, VAlignment.Center, 4, 0, 0, 0, faroCamSize.Width / 2, faroCamSize.Height / 2);

                captureOffsetButton.AutoSize = false;
                // Square, with sides equal to the content panel height, placed 4 pixels to the
                // right of the inner panel.
                captureOffsetButton.Size = new Size(contentPanel.Height, contentPanel.Height);
                captureOffsetButton.Location = new Point(DialogLayout.ElementFrameTotalXMargin + internalContentPanel.Width + 4,
                                                          0);
                captureOffsetButton.HorizontalAlignment = HAlignment.Left;
                captureOffsetButton.VerticalAlignment = VAlignment.Center;

                captureOffsetButton.BorderColor = ColorScheme.ElementBorder;
                captureOffsetButton.BorderThickness = 1;
                captureOffsetButton.PressedBorderThickness = 1;
                captureOffsetButton.FocusedBorderThickness = 1;
                captureOffsetButton.ScaleBorderThickness = true;
                captureOffsetButton.PressedBackColor = ColorScheme.ButtonPressed;
                captureOffsetButton.BackgroundGradient = new GradientColor(ColorScheme.ElementBackgroundStart, ColorScheme.ElementBackgroundEnd, FillDirection.DownwardDiagonal);
                captureOffsetButton.Click += captureOffsetButton_Click;
            }
        }

        private void mainPanel_Click(object sender, UIMouseEventArgs e)
        {
            OnClick();
        }

        /// <summary>
        /// Raises CaptureOffsetClicked with the button and the mouse arguments; with no subscribers
        /// nothing happens.
        /// </summary>
        private void captureOffsetButton_Click(object sender, UIMouseEventArgs e)
        {
            if (_captureOffsetClicked != null)
            {
                _captureOffsetClicked(sender, e);
            }
        }

        #endregion // Element Creation
    }

}
