/*
 * Builds a horizontal bar of icon buttons with an optional title that can act as a drop-down
 * picker, and reports clicks through the ButtonClick delegate. Callers call BeginUpdate to clear
 * the queued buttons and spinner, call the Add methods to queue buttons, then call EndUpdate to
 * lay them out. The main-bar layout puts one button on the left with the title after it and
 * right-aligns the rest with separators. The bottom-bar layout spreads the buttons evenly and
 * hides the bar when there are none. The fixed button names are matched by the layout and passed
 * out as click names, while menu items pass prefixed names such as "Spinner|" plus the item text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Brimeto.OBVANEX.Dialog.WindowsMobile;
using Brimeto.MGISSDK.Controls;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.WindowsMobile
{
    /// <summary>
    /// Action bar control.
    /// </summary>
    public partial class ActionBar : UserControl
    {
        #region Private variables
        /// <summary>
        /// Buttons queued since the last BeginUpdate, in the order they were added; both layouts
        /// read this order.
        /// </summary>
        private readonly List<ImageButton> _buttons = new List<ImageButton>();
        /// <summary>
        /// Loaded once per instance; its width is reserved at the right end of the title when the
        /// title is a spinner.
        /// </summary>
        private AlphaImage _spinnerIcon;
        private ResourceHelper _resourceHelper;
        /// <summary>
        /// Read only by EndUpdate, to choose between the main-bar and bottom-bar layouts.
        /// </summary>
        private bool _isMainActionBar;
        #endregion
        #region Public variables
        /// <summary>
        /// Common button width
        /// </summary>
        public static int ButtonWidth;
        /// <summary>
        /// Common button height
        /// </summary>
        public static int ButtonHeight;
        /// <summary>
        /// Button click event handler.
        /// </summary>
        public ButtonClickEventHandler ButtonClick;
        #endregion
        #region Public properties
        /// <summary>
        /// Gets or sets a flag whether the ActionBar is the MainActionBar.
        /// </summary>
        public bool IsMainActionBar
        {
            get
            {
                return _isMainActionBar;
            }
            set
            {
                _isMainActionBar = value;
            }
        }
        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        public string Title
        {
            get
            {
                return titleButton.Text;
            }
            set
            {
                // Resizing right away keeps the title width matched to the new text, and to the
                // widest spinner value if a spinner list is set.
                titleButton.Text = value;
                ConfigureTitleButton();
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionBar()
        {
            // Runs first so that titleButton exists before its colors are set below.
            InitializeComponent();

            titleButton.Text = string.Empty;
            titleButton.NormalTextColor = ColorScheme.ActionBarTitle;
            titleButton.PressedTextColor = ColorScheme.ActionBarTitle;
            titleButton.DisabledTextColor = ColorScheme.ActionBarTitle;
            // Display is initialized from this control's graphics before any ScaleX or ScaleY call
            // below.
            using (var graphics = CreateGraphics())
                Display.Initialize(graphics);
            // These are static, so each new ActionBar overwrites the values shared by every
            // instance; CreateButton and the layouts read them.
            ButtonWidth = Display.ScaleX(30);
            ButtonHeight = Display.ScaleY(30);
            _resourceHelper = new ResourceHelper(System.Reflection.Assembly.GetExecutingAssembly(), ResourceNamespace.Namespace_96DPI, ResourceNamespace.Namespace_192DPI);

            _spinnerIcon = _resourceHelper.GetAlphaImageResource("ic_spinner_triangle.png");
        }
        /// <summary>
        /// Used to start batch changes in action bar before commiting them using <see cref="EndUpdate"/>.
        /// </summary>
        public void BeginUpdate()
        {
            // Only the list is cleared; the old buttons stay on the panel until EndUpdate clears
            // it. Clearing Tag also turns the spinner off, so AddSpinner has to come after this
            // call.
            _buttons.Clear();
            titleButton.Tag = null;
        }
        /// <summary>
        /// Used to commit changes in action bar after calling <see cref="BeginUpdate"/>.
        /// </summary>
        public void EndUpdate()
        {
            if (_isMainActionBar)
                LayoutMainActionBar();
            else
                LayoutBottomBar();
            // Repaints once, after all of the queued changes have been placed.
            Refresh();
        }
        /// <summary>
        /// Adds a back button.
        /// </summary>
        public void AddBackButton()
        {
            // The name "Back" is matched in LayoutMainActionBar and is also the name that
            // button_Click reports.
            _buttons.Add(CreateButton("Back", "ic_action_arrow_left.png", button_Click)); 
        }
        /// <summary>
        /// Adds a cancel button.
        /// </summary>
        public void AddCancelButton()
        {
            _buttons.Add(CreateButton("Cancel", "ic_action_cancel.png", button_Click));
        }
        /// <summary>
        /// Adds an application icon.
        /// </summary>
        public void AddAppIcon(AlphaImage alphaImage)
        {
            // No click handler is attached, and the main layout disables this button.
            _buttons.Add(CreateButton("AppIcon", alphaImage, null));
        }
        /// <summary>
        /// Adds a close button.
        /// </summary>
        public void AddCloseButton()
        {
            // Uses the cancel icon but a different name, so it is reported as "Close" and can take
            // the left slot.
            _buttons.Add(CreateButton("Close", "ic_action_cancel.png", button_Click));
        }
        /// <summary>
        /// Adds a save button.
        /// </summary>
        public void AddSaveButton()
        {
            _buttons.Add(CreateButton("Save", "ic_action_tick.png", button_Click));
        }
        /// <summary>
        /// Adds a new button.
        /// </summary>
        public void AddNewButton()
        {
            _buttons.Add(CreateButton("New", "ic_action_add.png", button_Click));
        }
        /// <summary>
        /// Adds a search button.
        /// </summary>
        public void AddSearchButton()
        {
            _buttons.Add(CreateButton("Search", "ic_action_search.png", button_Click));
        }
        /// <summary>
        /// Adds an options button that raises a button click.
        /// </summary>
        public void AddOptionsButton()
        {
            // Both Options overloads use the name "Options", so the main layout places either one
            // at the far right.
            _buttons.Add(CreateButton("Options", "ic_action_overflow.png", button_Click));
        }
        /// <summary>
        /// Adds an options button with context menu for options.
        /// </summary>
        /// <param name="optionsMenu">Options menu to show when clicked.</param>
        public void AddOptionsButton(ContextMenu optionsMenu)
        {
            // The menu is stored in the button's Tag, where optionsButton_Click reads it back.
            _buttons.Add(CreateButton("Options", "ic_action_overflow.png", optionsButton_Click, optionsMenu));
        }
        /// <summary>
        /// Adds a button with the provided icon.
        /// </summary>
        public void AddButton(Image icon, EventHandler clickEventHandler)
        {
            // The empty name never matches a layout name check, so in the main bar this button
            // goes to the right-hand group, and its clicks go only to the caller's handler.
            _buttons.Add(CreateButton(string.Empty, icon, clickEventHandler));
        }
        /// <summary>
        /// Adds a button with the provided alpha icon.
        /// </summary>
        public void AddButton(AlphaImage alphaIcon, EventHandler clickEventHandler)
        {
            _buttons.Add(CreateButton(string.Empty, alphaIcon, clickEventHandler));
        }
        /// <summary>
        /// Turns the title into a spinner with the provided values.
        /// </summary>
        public void AddSpinner(List<string> spinnerValues)
        {
            // The list is kept by reference and takes effect at the next ConfigureTitleButton
            // call, which runs from EndUpdate in the main bar or from the Title setter.
            titleButton.Tag = spinnerValues;
        }
        #endregion
        #region Protected methods
        /// <summary>
        /// Creates a vertical separator.
        /// </summary>
        protected Panel CreateSeparator()
        {
            Panel panel = new Panel();
            panel.BackColor = ColorScheme.ActionBarSeparator;
            panel.Size = new Size(Display.ScaleX(1), Display.ScaleY(22));
            // Centers the separator vertically; for example, a height of 30 with a scaled height
            // of 22 gives a top of 4.
            panel.Location = new Point(0, (Height - panel.Height) / 2);
            return panel;
        }
        /// <summary>
        /// Creates a button.
        /// </summary>
        private ImageButton CreateButton(string name, string fileName, EventHandler clickHandler)
        {
            return CreateButton(name, fileName, clickHandler, null);
        }
        /// <summary>
        /// Creates a button.
        /// </summary>
        private ImageButton CreateButton(string name, string fileName, EventHandler clickHandler, object tag)
        {
            // The file-name overloads load the icon through the resource helper and pass it on as
            // an AlphaImage.
            var alphaIcon = _resourceHelper.GetAlphaImageResource(fileName);
            return CreateButton(name, null, alphaIcon, clickHandler, tag);
        }
        /// <summary>
        /// Creates a button.
        /// </summary>
        private ImageButton CreateButton(string name, Image icon, EventHandler clickHandler)
        {
            return CreateButton(name, icon, null, clickHandler, null);
        }
        /// <summary>
        /// Creates a button.
        /// </summary>
        private ImageButton CreateButton(string name, AlphaImage alphaIcon, EventHandler clickHandler)
        {
            return CreateButton(name, null, alphaIcon, clickHandler, null);
        }
        /// <summary>
        /// Creates a button.
        /// </summary>
        protected ImageButton CreateButton(string name, Image icon, AlphaImage alphaIcon, EventHandler clickHandler, object tag)
        {
            // Every button gets the shared size at (0,0); the layouts set only Left, so Top stays
            // at 0.
            ImageButtonEx imageButton = new ImageButtonEx();
            imageButton.NormalIcon = icon;
            imageButton.AlphaIcon = alphaIcon;
            imageButton.NormalBackColor = System.Drawing.Color.Transparent;
            imageButton.PressedBackColor = ColorScheme.ButtonPressed;
            imageButton.Size = new Size(ButtonWidth, ButtonHeight);
            imageButton.Location = new Point(0, 0);
            imageButton.Name = name;
            // With a null handler the button has no click subscriber, as with the app icon.
            if (clickHandler != null)
                imageButton.Click += clickHandler;
            imageButton.Tag = tag;
            return imageButton;
        }
        #endregion
        #region Private methods
        private void LayoutMainActionBar()
        {
            // Removes everything from the previous layout, including the title, which is added
            // back just below.
            backgroundPanel.Controls.Clear();

            // The title is sized first, so its final width is known before it is placed.
            ConfigureTitleButton();
            backgroundPanel.Controls.Add(titleButton);

            ImageButton leftButton = null, appIcon = null, optionsButton = null, saveButton = null, closeButton = null;
            foreach (var button in _buttons)
            {
                // If a name appears more than once, the last match wins the slot, and the earlier
                // copies fall through to the right-hand loop.
                if (button.Name == "Back")
                    leftButton = button;
                else if (button.Name == "Options")
                    optionsButton = button;
                if (button.Name == "Save")
                    saveButton = button;
                if (button.Name == "Close")
                    closeButton = button;
                else if (button.Name == "AppIcon")
                {
                    appIcon = button;
                    appIcon.Enabled = false;
                }
            }
            int left = 0;
            // Right-aligned placement starts at the control's right edge and moves leftward.
            var right = Right;
            // One button takes the left slot, chosen in this order: Back, Save, Close, AppIcon.
            // Only that one is left out of the right-hand loop below.
            if (leftButton == null)
                leftButton = saveButton ?? closeButton ?? appIcon;
            if (leftButton != null)
                AddButtonLeftAligned(leftButton, leftButton != appIcon, ref left);
            // The title starts 4 scaled pixels past the end of the left slot.
            titleButton.Left = left + Display.ScaleX(4);

            if (optionsButton != null)
                AddButtonRightAligned(optionsButton, ref right);
            // Placing the buttons in reverse keeps the left-to-right order equal to the order they
            // were added; for example, [Back, Search, New, Options] shows Back, the title, then
            // Search, New, Options.
            foreach (var button in Enumerable.Reverse(_buttons))
            {
                if (!ReferenceEquals(button, leftButton) && 
                    !ReferenceEquals(button, optionsButton))
                    AddButtonRightAligned(button, ref right);
            }

            // Sends the title behind the buttons, so any overlap is drawn under them.
            titleButton.SendToBack();
        }
        private void LayoutBottomBar()
        {
            backgroundPanel.Controls.Clear();

            // Hiding the bar when the list is empty also avoids dividing by zero just below.
            if (_buttons.Count == 0)
            {
                Hide();
                return;
            }

            Show();
            
            // Each button gets an equal slot and is centered in it; for example, a width of 240, 4
            // buttons and a button width of 30 give slots of 60 and Left values of 15, 75, 135 and
            // 195.
            var offsetBetweenButtons = Width / _buttons.Count;
            var offset = (offsetBetweenButtons - ButtonWidth) / 2;
            
            foreach (var button in _buttons)
            {
                button.Left = offset;
                backgroundPanel.Controls.Add(button);
                offset += offsetBetweenButtons;
            }
        }
        private void AddButtonLeftAligned(ImageButton button, bool hasSeparator, ref int left)
        {
            button.Left = left;
            backgroundPanel.Controls.Add(button);
            // For example, left 0, a button 30 wide and a separator 1 wide leave left at 31.
            if (hasSeparator)
            {
                Panel separator = CreateSeparator();
                separator.Left = button.Right;
                backgroundPanel.Controls.Add(separator);
                left = separator.Right;
            }
            else
            {
                left = button.Right;
            }
        }
        private void AddButtonRightAligned(ImageButton button, ref int right)
        {
            // For example, right 240 and width 30 put the button at 210 and the separator at 209,
            // and the next button ends at 209.
            button.Left = right - button.Width;
            backgroundPanel.Controls.Add(button);
            Panel separator = CreateSeparator();
            separator.Left = button.Left - separator.Width;
            backgroundPanel.Controls.Add(separator);
            right = separator.Left;
        }
        private void ConfigureTitleButton()
        {
            int optionsSpace = 0;
            int buttonWidth;

            int textWidth, textHeight;
            // The spinner values live in the title button's Tag, which is set by AddSpinner and
            // cleared by BeginUpdate.
            List<string> spinnerValues = titleButton.Tag as List<string>;
            var isSpinner = spinnerValues != null;

            using (var titleGraphics = titleButton.CreateGraphics())
            {
                SizeF stringSize = titleGraphics.MeasureString(titleButton.Text, titleButton.Font);
                textWidth = (int)stringSize.Width;
                textHeight = (int)stringSize.Height;

                if (isSpinner)
                {
                    // The title is as wide as the widest of the title text and every spinner
                    // value, so any choice fits.
                    foreach (var spinnerValue in spinnerValues)
                    {
                        stringSize = titleGraphics.MeasureString(spinnerValue, titleButton.Font);
                        textWidth = Math.Max(textWidth, (int)stringSize.Width);
                    }
                    optionsSpace = _spinnerIcon.Width;
                }

                // For example, text 80 wide, a 16-wide icon and ScaleX(4) of 4 give a width of
                // 100, and the icon then sits at x 84.
                buttonWidth = textWidth + optionsSpace + Display.ScaleX(4);
            }

            if (isSpinner)
            {
                titleButton.AlphaIcon = _spinnerIcon;
                titleButton.IconX = buttonWidth - _spinnerIcon.Width;
                // Centers the spinner icon vertically within the title.
                titleButton.IconY = (titleButton.Height - _spinnerIcon.Height) / 2;
            }
            else
            {
                titleButton.AlphaIcon = null;
            }
            titleButton.PressedBackColor = ColorScheme.ButtonPressed;
            titleButton.Size = new Size(buttonWidth, ButtonHeight);
            titleButton.TextX = Display.ScaleX(2);
            // Centers the measured text vertically within the button height.
            titleButton.TextY = (titleButton.Height - textHeight) / 2;
            // The title is clickable only as a spinner, so titleButton_Click opens the menu only
            // then.
            titleButton.Enabled = isSpinner;
        }
        private void titleButton_Click(object sender, EventArgs e)
        {
            List<string> spinnerValues = titleButton.Tag as List<string>;
            if (spinnerValues != null)
            {
                // Each click builds a new menu from the current list, so later changes to that
                // list show up.
                ContextMenu contextMenu = new ContextMenu();
                foreach (string spinnerValue in spinnerValues)
                {
                    MenuItem spinnerItem = new MenuItem {Text = spinnerValue};
                    spinnerItem.Click += new EventHandler(spinnerItem_Click);
                    contextMenu.MenuItems.Add(spinnerItem);
                }
                // The menu opens just below the title's left corner.
                contextMenu.Show(this, new Point(titleButton.Left, titleButton.Bottom));
            }
        }
        private void footer_Click(object sender, EventArgs e)
        {
        }
        private void optionsButton_Click(object sender, EventArgs e)
        {
            ImageButton button = (ImageButton)sender;
            // Only the options button made with a menu uses this handler, and its Tag holds that
            // menu.
            var contextMenu = (ContextMenu)button.Tag;
            contextMenu.Show(this, new Point(button.Left, button.Bottom));
        }
        private void button_Click(object sender, EventArgs e)
        {
            ImageButton button = (ImageButton)sender;
            // When ButtonClick has no subscriber, the click is dropped.
            if (ButtonClick != null)
                ButtonClick(button, new ButtonClickEventArgs(button.Name));
        }
        private void spinnerItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            if (ButtonClick != null)
                ButtonClick(menuItem, new ButtonClickEventArgs("Spinner|" + menuItem.Text));
        }
        private void closeMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            if (ButtonClick != null)
                ButtonClick(menuItem, new ButtonClickEventArgs("Close|" + menuItem.Text));
        }
        #endregion
    }
    /// <summary>
    /// Carries the string that identifies what was clicked: a button name or a prefixed menu item
    /// text.
    /// </summary>
    public class ButtonClickEventArgs : EventArgs
    {
        public string Name { get; set; }
        public ButtonClickEventArgs(string name)
        {
            Name = name;
        }
    }
}
