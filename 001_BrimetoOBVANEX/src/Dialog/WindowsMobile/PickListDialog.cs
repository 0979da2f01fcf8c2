/*
 * Shows a modal pick list over the screen for one ListElement. Each string choice becomes a radio
 * button (Single, SingleOther) or a check box (Multiple, MultipleOther) in a vertical stack. The
 * Other types add an Other entry and a free-text box, and every type but Single adds an OK button.
 * The constructor builds the keyboard, the optional title, the panel, the stack and the items in
 * that order, adding up a preferred height as items are added, and then sizes and centers the
 * panel. Radio grouping is done by hand through _previousSelection, and choosing Other enables the
 * text box and shows the on-screen keyboard, which shrinks the panel to fit above it.
 * SaveSelections writes the checked state back to the ListElement's Value just before the dialog
 * closes, while the title's cancel path closes without saving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resco.Controls.MessageBox;
using Resco.UIElements;
using Resco.UIElements.Controls;
using Brimeto.OBVANEX.WindowsMobile;
using Brimeto.OBVANEX.WindowsMobile.Dialog;
using ScreenHelper = Brimeto.MGISSDK.Utilities.Display;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class PickListDialog: OverlayForm
    {
        /// <summary>
        /// Single saves and closes on the first tap. The Other variants add an Other item tied to a
        /// free-text box. The Multiple variants save a List&lt;object&gt; of checked texts.
        /// </summary>
        public enum PickListType
        {
            Single = 1,
            Multiple = 2,
            SingleOther = 3,
            MultipleOther = 4
        }

        #region LocalizedText

        /// <summary>
        /// Other items are recognised by their Tag text equalling this label, so both the Other
        /// radio and the Other check box get it as Tag, and the check box also gets it as Text.
        /// </summary>
        private readonly string _otherLabel = Brimeto.OBVANEX.WindowsMobile.Properties.Resources.Other;
        private readonly string _otherDefaultText = Brimeto.OBVANEX.WindowsMobile.Properties.Resources.PleaseSpecify;
        private readonly string _buttonLabel = Brimeto.OBVANEX.WindowsMobile.Properties.Resources.OK;

        #endregion 

        #region Fields

        private const string FontFamily = "Tahoma";
        private const float FontSize = 11f;

        /// <summary>
        /// Width is fixed at 11/12 of the screen; for example, a 480-pixel-wide screen gives 440.
        /// </summary>
        private readonly int _dialogWidth;
        /// <summary>
        /// Caps the panel height; it starts at 11/12 of the screen and loses the title bar's height
        /// when a title is shown.
        /// </summary>
        private int _dialogMaxHeight;
        /// <summary>
        /// Grows as each item is added and is clamped to _dialogMaxHeight by
        /// IncrementPreferredHeight.
        /// </summary>
        private int _dialogPreferredHeight;
        private readonly int _margin;

        private readonly PickListType _type;
        private UIElementPanelControl _element;
        private TitlePanel _titlePanel;
        private UIStackPanel _stack;
        private readonly ListElement _listElement;
        private KeyboardPanel _keyboard;
        private UITextBox _otherTextBox;
        private string _otherCustomText;
        private readonly string _titleText;

        /// <summary>
        /// Holds the radio button that is currently checked so the next radio click can uncheck it;
        /// it is seeded from the saved value while the list is built.
        /// </summary>
        private object _previousSelection;
        /// <summary>
        /// Last radio or check box clicked; the Other checks and CurrentSelectionWillBeChecked read
        /// it.
        /// </summary>
        private object _currentSelection;
        /// <summary>
        /// Set while the list is built when the saved value is custom Other text, so the text box
        /// is enabled once all items exist.
        /// </summary>
        private bool _keyboardShouldBeVisible;

        #endregion

        #region Constructors

        /// <summary>
        /// Without a title no TitlePanel is created and there is no cancel path, so the dialog
        /// closes only through a selection or the OK button.
        /// </summary>
        public PickListDialog(PickListType type, ListElement listElement)
            :this(type, listElement, string.Empty)
        {}
        

        

        public PickListDialog(PickListType type, ListElement listElement, string titleText)
        {
            _type = type;
            _listElement = listElement;
            _titleText = titleText;
            _dialogWidth = ScreenHelper.ScreenWidth * 11 / 12;
            _dialogMaxHeight = ScreenHelper.ScreenHeight * 11 / 12;
            _dialogPreferredHeight = 0;
            _margin = ScreenHelper.ScaleX(6);

            // Order matters: the keyboard must exist before EnableTextBox or UpdateElementHeight
            // read it, the title must shrink _dialogMaxHeight before the panel is sized from it,
            // the stack needs the panel, and the items need the stack's width.
            ConfigureKeyboardPanel();
            ConfigureTitlePanel();
            ConfigureElement();
            ConfigureStack();
            ConfigurePickList();

            // Height is set from the accumulated preferred height before centering, because the
            // location is computed from the height.
            UpdateElementHeight();
            UpdateElementLocation();
        }
        #endregion Constructors

        #region Configuration

        private void ConfigureKeyboardPanel()
        {
            _keyboard = new KeyboardPanel();
            Controls.Add(_keyboard);
        }

        private void ConfigureElement()
        {
            // Starts at the full maximum height; UpdateElementHeight then replaces it with the
            // preferred height.
            _element = new UIElementPanelControl {
                // support keyboard up/down initial height menipulation
                Size = new Size(_dialogWidth, _dialogMaxHeight), 
                BorderColor = ColorScheme.ElementValueText,
                BorderThickness = 0,
                BackColor = Color.White 
            };
            Controls.Add(_element);
        }

        private void ConfigureTitlePanel()
        {
            if(!string.IsNullOrEmpty(_titleText))
            {
                _titlePanel = new TitlePanel(_titleText, OnCancelClick);
                Controls.Add(_titlePanel);
                // Example: a 480-pixel-high screen gives 440, and a 40-pixel title leaves 400 for
                // the panel.
                _dialogMaxHeight -= _titlePanel.PanelHeight;
            }
        }
        private void ConfigureStack()
        {
            // Scroll bars are hidden, so with the keyboard up UpdateElementHeight uses
            // EnsureVisible to bring the last item into view.
            _stack = new UIStackPanel
            {
                AllowedScrollDirection = ScrollDirection.Vertical,
                Layout = new ElementLayout(_margin),
                ChildrenSpacing = new Size(0, _margin),
                ScrollBarsMode = ScrollBarsMode.Hidden
            };
            _element.Children.Add(_stack);
        }

        private void ConfigurePickList()
        {
            SuspendLayout();

            // account for hr on top and bottom
            _dialogPreferredHeight = _margin + ScreenHelper.ScaleX(2);
            var margin = new Thickness(0, 0, 0, 0);
            // Stays null for the single types. For the multiple types a null Value casts to null,
            // which the check helpers treat as nothing checked.
            IList<object> stringValues = null;
            if (_type == PickListType.Multiple || _type == PickListType.MultipleOther)
            {
                // Multi value source must be List<object>
                stringValues = (IList<object>)_listElement.Value;
            }

            for (int i = 0; i < _listElement.StringChoices.Count; i++)
            {
                // Radio Tags hold the object choice, and the saved value is matched by ToString
                // against that Tag, not against the displayed text.
                if (_type == PickListType.Single || _type == PickListType.SingleOther)
                {
                    // Create the radio button and set it checked if necessary
                    UIRadioButton rdo = AddRadioButton(_listElement.StringChoices[i], _listElement.ObjectChoices[i]);
                    rdo.Checked = _listElement.Value != null && TrueIfSavedValueEqualsRadioText(_listElement.Value.ToString(), rdo);
                }
                else if (_type == PickListType.Multiple || _type == PickListType.MultipleOther)
                {
                    // Create the checkbox and set it checked if necessary
                    UICheckBox chk = AddCheckBox(_listElement.StringChoices[i], _listElement.ObjectChoices[i]);
                    // Check boxes are matched by their displayed text, because the multiple types
                    // save texts rather than object choices.
                    chk.Checked = TrueIfSavedValuesContainCheckText(chk, stringValues);
                }
            }

            /*
             *   When adding an Other textbox for free text, the following conditions must be evaluated
             *   
             *   One	Other selected that doesn't display keyboard			Other is Radio Button
             *  -----------------------------------------------------
             *  a.  [  ] ...    Other selected (no keyboard)			e.g. Other => Text Color
             * 
             *  b.  [] Default
             *      [] Option <- option not in the default list is saved
             *      [] Other                                            e.g. Saved value was not anticipated but is a program Option => On Top
             * 
             *  c.  [] Other selected (KEYBOARD)                        e.g. Other => Other saved and editable
             *      [  ] Other (no keyboard)
             *      
             *  d.  [  ] Other selected but in the default list         Preload a list value as default when adding an Other command
             *      [] Default      <= previous value
             *      [] Value
             *      
             *  e.  [  ] Default (no keyboard up)                       When Default is saved should Other be editable with keyboard displayed?
             *      [] Value
             *      [] Other        <= can be tapped with keyboard displayed              
             */


            if (_type == PickListType.SingleOther || _type == PickListType.MultipleOther)
            {
                UIRadioButton rdo = null;
                UICheckBox chk = null;

                if (_type == PickListType.SingleOther)
                {
                    // Checked only when the saved value matches neither a string choice nor the
                    // text of any object choice. That case also seeds _previousSelection and
                    // _keyboardShouldBeVisible.
                    rdo = AddRadioButton(_otherLabel, _otherLabel);
                    // Is the value not in the program's list of acceptable values (must not be "" or null)
                    rdo.Checked = TrueIfSavedValueNotInDefaultValueList(_listElement, rdo);
                }
                else if (_type == PickListType.MultipleOther)
                {
                    chk = AddCheckBox(_otherLabel, _otherLabel);
                    // Checked when any saved entry is missing from the string choices.
                    chk.Checked = TrueIfOneSavedValueNotInDefaultValueList(_listElement, stringValues);
                }

                // get the custom text that's checked as an Other custom value
                _otherCustomText = GetCustomOtherText(_listElement, _type);

                // add the textbox
                var txt = new UITextBox {
                    Text = _otherCustomText,
                    DefaultText = _otherDefaultText,
                    Tag = "OtherText",
                    Layout = new ElementLayout(HAlignment.Left, VAlignment.Top, margin, new Size(0, ScreenHelper.ScaleY(28))), 
                    Font = new Font(FontFamily, FontSize, FontStyle.Regular), 
                    Enabled = false,
                    MaxLength = _listElement.MaximumLength
                };
                // The box starts disabled and only selecting Other enables it. It is 25 pixels
                // narrower than the dialog, and MaxLength follows the list element's maximum
                // length.
                txt.Width = _dialogWidth - 25;
                txt.Click += OnTextBoxClick;
                // Each key release re-arms the keyboard's shift while the box is empty, so the
                // first character comes out capitalised.
                txt.KeyUp += OnTextBoxKeyUp;

                _otherTextBox = txt;
                _stack.Children.Add(txt);
                IncrementPreferredHeight(txt.Height);
            }

            // Single has no OK button because a radio tap already saves and closes.
            if (_type == PickListType.SingleOther || _type == PickListType.Multiple || _type == PickListType.MultipleOther)
            {
                var btn = new UIButton {
                    Text = _buttonLabel, 
                    Tag = _buttonLabel,
                    Font = new Font(FontFamily, FontSize, FontStyle.Regular), 
                    Layout = new ElementLayout(HAlignment.Center, VAlignment.Center, margin, new Size(ScreenHelper.ScaleX(80), ScreenHelper.ScaleY(25))), 
                    RoundedCornerRadius = 5
                };
                btn.Click += OnButtonClick;
                _stack.Children.Add(btn);
                IncrementPreferredHeight(btn.Height);
            }

            // Only the text box is enabled and focused here; the keyboard stays hidden until Other
            // or the text box is tapped.
            if (_keyboardShouldBeVisible)
            {
                EnableTextBox();
            }

            ResumeLayout();
        }

        /// <summary>
        /// Measures the wrapped label so each item gets a height that fits its text. The throw-away
        /// radio button only supplies the check image width and is disposed together with the
        /// graphics and font.
        /// </summary>
        private UIRadioButton AddRadioButton(string text, object value)
        {
            int defaultItemHeight;
            int additionalHorizontalSpace;
            Size size;
            using (var graphic = CreateGraphics())
            using (var font = new Font(FontFamily, FontSize, FontStyle.Regular))
            using (var rdo = new UIRadioButton())
            {
                // Height of one line, used to count how many lines the wrapped text takes.
                defaultItemHeight = (int)graphic.MeasureString("A", font).Height;
                additionalHorizontalSpace = rdo.CheckedButtonImage.Width + ScreenHelper.ScaleX(5);
                size = Resco.Drawing.GraphicsEx.MeasureString(graphic, text, font, _stack.Width - additionalHorizontalSpace);
                size.Width += additionalHorizontalSpace;
                // Adds ScaleX(4) of spacing per line. For example, a line height of 14 and a
                // wrapped height of 28 give 2 lines and, at unit scale, 28 + 8 = 36.
                size.Height += size.Height / defaultItemHeight * ScreenHelper.ScaleX(4);
                // Never shorter than the image width plus 5, so a one-line label still fits its
                // button image.
                size.Height = Math.Max(size.Height, additionalHorizontalSpace);
                // the radio button width and location will be forced by the stack panel to fit its width
            }

            var button = new UIRadioButton
                             {
                                 AutoSize = false,
                                 Font = new Font(FontFamily, FontSize, FontStyle.Regular),
                                 Size = size,
                                 TabStop = false,
                                 Tag = value,
                                 Text = text,
                                 WordWrap = true
                             };

            button.Layout = new ElementLayout(HAlignment.Left, VAlignment.Center, 0, 0, 0, 0, size.Width, size.Height);
            button.Click += OnRadioClick;
            // Focus goes through the same handler as a tap, so a focused radio becomes the
            // selection. For Single, and for SingleOther on a non-Other item, that also saves and
            // closes the dialog.
            button.GotFocus += OnRadioGotFocus;
            _stack.Children.Add(button);
            IncrementPreferredHeight(button.Height);
            return button;
        }

        /// <summary>
        /// Same measuring as AddRadioButton, but it uses the check box image width and wires only a
        /// click handler.
        /// </summary>
        private UICheckBox AddCheckBox(string text, object value)
        {
            int defaultItemHeight;
            int additionalHorizontalSpace;
            Size size;
            using (var graphic = CreateGraphics())
            using (var font = new Font(FontFamily, FontSize, FontStyle.Regular))
            using (var chk = new UICheckBox())
            {
                defaultItemHeight = (int)graphic.MeasureString("A", font).Height;
                additionalHorizontalSpace = chk.CheckedBoxImage.Width + ScreenHelper.ScaleX(5);
                size = Resco.Drawing.GraphicsEx.MeasureString(graphic, text, font, _stack.Width - additionalHorizontalSpace);
                size.Width += additionalHorizontalSpace;
                size.Height += size.Height / defaultItemHeight * ScreenHelper.ScaleX(4);
                size.Height = Math.Max(size.Height, additionalHorizontalSpace);
                // the check box width and location will be forced by the stack panel to fit its width
            }

            var item = new UICheckBox {
                AutoSize = false,
                Font = new Font(FontFamily, FontSize, FontStyle.Regular),
                Size = size,
                TabStop = false,
                Tag = value,
                Text = text,
                WordWrap = true
            };
            item.Layout = new ElementLayout(HAlignment.Left, VAlignment.Center, 0, 0, 0, 0, size.Width, size.Height);
            item.Click += OnCheckBoxClick;
            _stack.Children.Add(item);
            IncrementPreferredHeight(item.Height);
            return item;
        }
        #endregion Configuration

        #region Event Handling

        private void OnRadioGotFocus(object sender, EventArgs e)
        {
            // First item assigned focus when dialog opens is shown highlighted
            // only create gotfocus event handler and redirect to the click handler
            // when we cannot control the focused item some other way.
            OnRadioClick(sender, new UIMouseEventArgs((UIRadioButton)sender));
        }

        /// <summary>
        /// Radio buttons are grouped by hand: the previously checked one is unchecked and the
        /// tapped one is checked, so only one stays checked, including the Other item.
        /// </summary>
        private void OnRadioClick(object sender, UIMouseEventArgs e)
        {
            _currentSelection = sender;
            // Leaving Other for another item hides the keyboard and disables the text box, which
            // also clears any text typed there.
            if (CurrentSelectionIsNotOther(_currentSelection, _otherLabel) && PreviousSelectionIsOther(_previousSelection, _otherLabel))
            {
                // A radio button that is not the "Other" radio button was selected both (current and previous)
                // are the same if this were true
                HideKeyboard();
                DisableTextBox();
            }
            else if (CurrentSelectionIsOther(_currentSelection, _otherLabel)) // do not use "previous","other" - user may toggle off an Other field
            {
                ShowKeyboard(false);
                EnableTextBox();
            }

            // Tapping the already checked button unchecks it here and checks it again just below.
            if (_previousSelection != null)
            {
                // Configure the pick list control the check state of the 
                // last value the user selected has changed
                ((UIRadioButton)_previousSelection).Checked = false;
            }

            // because this radio button was selected, save it as the last radio button selected
            _previousSelection = _currentSelection;

            // Radio button was selected to configure its check state
            ((UIRadioButton) _currentSelection).Checked = true;

            // Single closes on any tap. SingleOther closes on any tap except Other, which waits
            // for the text and the OK button.
            if (_type == PickListType.Single)
            {
                OnButtonClick(sender, e);
            }

            if (_type == PickListType.SingleOther && CurrentSelectionIsNotOther(_currentSelection, _otherLabel))
            {
                OnButtonClick(sender, e);
            }
        }

        /// <summary>
        /// Only the Other check box triggers anything here; the other boxes keep their own state
        /// until SaveSelections reads it.
        /// </summary>
        private void OnCheckBoxClick(object sender, UIMouseEventArgs e)
        {
            _currentSelection = sender;
            if (CurrentSelectionIsOther(_currentSelection, _otherLabel))
            {
                // If the check box is about to be checked -> enable the textbox
                if (CurrentSelectionWillBeChecked(_currentSelection))
                {
                    ShowKeyboard(false);
                    EnableTextBox();
                }
                else
                {
                    HideKeyboard();
                    DisableTextBox();
                }
            }
        }

        private void OnTextBoxClick(object sender, UIMouseEventArgs e)
        {
            ShowKeyboard(false);
        }


        private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            bool stringIsEmpty = string.IsNullOrEmpty(_otherTextBox.Text);
            _keyboard.ShiftForNextKey(stringIsEmpty);
        }

        /// <summary>
        /// The sender may be the OK button or a radio button. Either way the saved value comes from
        /// the checked state of the stack's children, not from the sender.
        /// </summary>
        private void OnButtonClick(object sender, UIMouseEventArgs e)
        {
            if (_keyboard.IsVisible)
            {
                HideKeyboard();
            }
            SaveSelections();
            // Update the label before we close...
            Refresh();
            Close();
        }

        /// <summary>
        /// Closes without calling SaveSelections, so the list element keeps its old value.
        /// </summary>
        private void OnCancelClick()
        {
            if(_keyboard.IsVisible)
            {
                HideKeyboard();
            }
            Close();
        }

        #endregion Event Handling

        #region Helper methods

        /// <summary>
        /// Reads the checked items from the stack children and writes ListElement.Value. The single
        /// types store one object; the multiple types store a List&lt;object&gt; of texts, or null
        /// when nothing is checked.
        /// </summary>
        private void SaveSelections()
        {
            var multiValue = new List<object>();
            switch (_type)
            {
                case PickListType.Single:
                    // The cast loop works because a Single stack holds only radio buttons; if more
                    // than one were checked, the last one would win.
                    foreach (UIRadioButton current in _stack.Children)
                    {
                        if (current.Checked)
                        {
                            _listElement.Value = current.Tag;
                        }
                    }
                    break;
                case PickListType.Multiple:
                    foreach (UIControl current in _stack.Children)
                    {
                        var chk = current as UICheckBox;
                        if (chk != null && chk.Checked)
                        {
                            multiValue.Add(chk.Text);
                        }
                    }
                    // An empty selection saves null rather than an empty list.
                    _listElement.Value = multiValue.Count > 0 ? multiValue : null;
                    break;
                case PickListType.SingleOther:
                    foreach (UIControl current in _stack.Children)
                    {
                        var rdo = current as UIRadioButton;
                        if (rdo != null && rdo.Checked)
                        {
                            // save the "Other" text box when the "Other" button is checked
                            if (rdo.Tag.ToString() != _otherLabel)
                            {
                                _listElement.Value = rdo.Tag;
                                // This break leaves the foreach, so the first checked non-Other
                                // radio is stored.
                                break;
                            }

                            _listElement.Value = _otherTextBox.Text; // Tag was "Other" so save the other text element
                        }
                    }
                    break;
                case PickListType.MultipleOther:
                    foreach (UIControl current in _stack.Children)
                    {
                        var chk = current as UICheckBox;

                        if (chk != null && chk.Checked)
                        {
                            if (chk.Text != _otherLabel)
                            {
                                multiValue.Add(chk.Text);
                            }
                            else
                            {
                                // The Other box contributes the typed text in its place, which may
                                // be an empty string.
                                multiValue.Add(_otherTextBox.Text);
                            }
                        }
                    }
                    _listElement.Value = multiValue.Count > 0 ? multiValue : null;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Also records a matching radio as _previousSelection so the first user tap can uncheck
        /// it.
        /// </summary>
        private bool TrueIfSavedValueEqualsRadioText(string savedValue, UIRadioButton rdo)
        {
            if (savedValue == rdo.Tag.ToString())
            {
                _previousSelection = rdo;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: a saved value "Blue", with choices Red and Green and no object choice whose
        /// text is Blue, checks Other and marks the text box for enabling.
        /// </summary>
        private bool TrueIfSavedValueNotInDefaultValueList(ListElement contents, UIRadioButton rdo)
        {
            if (_listElement.Value != null)
            {
                // A saved value that is neither a shown choice nor the value of one is custom Other text.
                if (!_listElement.StringChoices.Contains(_listElement.Value.ToString()) && !SavedValueMatchesObjectChoice(_listElement.Value))
                {
                    _previousSelection = rdo;
                    _keyboardShouldBeVisible = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares texts, so a saved value whose text equals any object choice's text counts as a
        /// listed choice. It loops up to StringChoices.Count, so ObjectChoices needs at least that
        /// many entries.
        /// </summary>
        private bool SavedValueMatchesObjectChoice(object savedValue)
        {
            for (int i = 0; i < _listElement.StringChoices.Count; i++)
            {
                object choice = _listElement.ObjectChoices[i];
                if (choice != null && choice.ToString() == savedValue.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null or empty saved list checks nothing; otherwise matching is by the box's displayed
        /// text.
        /// </summary>
        private bool TrueIfSavedValuesContainCheckText(UICheckBox chk, IList<object> list)
        {
            return (list != null && list.Count > 0 && list.Contains(chk.Text));
        }

        /// <summary>
        /// Returns at the first saved entry that is absent from the string choices; for example,
        /// saved {Red, Teal} against Red and Green returns true on Teal.
        /// </summary>
        private bool TrueIfOneSavedValueNotInDefaultValueList(ListElement contents, IList<object> list)
        {
            if (contents.Value != null)
            {
                foreach (object current in list)
                {
                    if (!contents.StringChoices.Contains(current.ToString()))
                    {
                        _keyboardShouldBeVisible = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// These helpers compare an item's Tag text with the Other label; the two current-selection
        /// helpers assume a non-null sender.
        /// </summary>
        private bool PreviousSelectionIsOther(object previous, string other)
        {
            return (previous != null && ((UIElement)previous).Tag.ToString() == other);
        }

        private bool CurrentSelectionIsNotOther(object current, string other)
        {
            return (((UIElement)current).Tag.ToString() != other);
        }

        private bool CurrentSelectionIsOther(object current, string other)
        {
            return (((UIElement)current).Tag.ToString() == other);
        }

        /// <summary>
        /// Reads the state before the click toggles it, so an unchecked box here is taken to be
        /// becoming checked.
        /// </summary>
        private bool CurrentSelectionWillBeChecked(object current)
        {
            return (!((UICheckBox)_currentSelection).Checked);
        }

        /// <summary>
        /// For SingleOther it returns the whole saved value when that value is unlisted. For
        /// MultipleOther it returns the first saved entry not among the string choices. In every
        /// other case it returns an empty string.
        /// </summary>
        private string GetCustomOtherText(ListElement contents, PickListType type)
        {
            if (_listElement.Value != null)
            {
                var saved = _listElement.Value.ToString();
                // A List<object> does not override ToString, so for MultipleOther this test
                // normally passes and the entries are checked one by one below.
                if (!_listElement.StringChoices.Contains(saved))
                {

                    if (_type == PickListType.SingleOther && !SavedValueMatchesObjectChoice(_listElement.Value))
                    {
                        return _listElement.Value.ToString();
                    }
                    if (_type == PickListType.MultipleOther)
                    {
                        var savedValues = _listElement.Value as List<object>;
                        foreach (object current in savedValues)
                        {
                            if (!_listElement.StringChoices.Contains(current.ToString()))
                            {
                                return current.ToString();
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }
        #endregion Helper Methods

        #region Column Sizing Methods

        /// <summary>
        /// Each item adds its height plus one margin, clamped to _dialogMaxHeight; for example, 490
        /// + 30 + 6 with a cap of 500 gives 500.
        /// </summary>
        private void IncrementPreferredHeight(int controlHeight)
        {
            var heightWithMargin = controlHeight + _margin;
            _dialogPreferredHeight = Math.Min(_dialogPreferredHeight + heightWithMargin, _dialogMaxHeight);
        }

        /// <summary>
        /// With the keyboard up, the panel is cut to end ScaleY(5) above the keyboard, never grown,
        /// and the last child (the OK button in every type that shows the keyboard) is scrolled
        /// into view. With the keyboard hidden, the panel returns to the preferred height.
        /// </summary>
        private void UpdateElementHeight()
        {
            if(_keyboard.IsVisible)
            {
                var maxDialogHeight = _keyboard.Top - _element.Top - ScreenHelper.ScaleY(5);  // 5 is an arbitrary value to give margin
                _element.Height = Math.Min(_element.Height, maxDialogHeight);
                // Show the internal scrollbar since it's the only way to see the last item
                _stack.EnsureVisible(_stack.Children[_stack.Children.Count - 1]);
            }
            else
            {
                _element.Height = _dialogPreferredHeight;
            }
            
        }

        /// <summary>
        /// Called only from the constructor, so later height changes leave the top edge where it
        /// is.
        /// </summary>
        private void UpdateElementLocation()
        {
            // Only configure the title bar when it exists
            if (string.IsNullOrEmpty(_titleText))
            {
                _element.Location = new Point((ScreenHelper.ScreenWidth - _element.Width) / 2,
                                              (ScreenHelper.ScreenHeight - _element.Height) / 2);
            }
            else
            {
                // Title and panel are centered together. On a 480x800 screen, a 440-wide panel 300
                // high with a 40-high title gives the point (20, 230), and the panel is placed
                // directly below wherever the title ends up.
                var formLocation = new Point((ScreenHelper.ScreenWidth - _element.Width) / 2,
                                              (ScreenHelper.ScreenHeight - _element.Height - _titlePanel.PanelHeight) / 2);
                _titlePanel.LayoutControls(formLocation, _dialogWidth);
                _element.Location = new Point(_titlePanel.Location.X, _titlePanel.Bottom);
            }
        }


        private void EnableTextBox()
        {
            _otherTextBox.Enabled = true;
            _otherTextBox.Focus();
            var stringIsEmpty = string.IsNullOrEmpty(_otherTextBox.Text);
            _keyboard.ShiftForNextKey(stringIsEmpty); // Displays with first character capped for convenience and usability
        }

        /// <summary>
        /// Clearing the text means switching away from Other discards what was typed.
        /// </summary>
        private void DisableTextBox()
        {
            _otherTextBox.Enabled = false;
            _otherTextBox.Text = "";
            _keyboard.ShiftForNextKey(false);
        }

        /// <summary>
        /// Every show or hide recomputes the panel height so the list stays above the keyboard.
        /// </summary>
        private void ShowKeyboard(bool numeric)
        {
            _keyboard.ShowKeyboard(numeric);
            UpdateElementHeight();
        }

        private void HideKeyboard()
        {
            _keyboard.HideKeyboard();
            UpdateElementHeight();
        }
        #endregion
    }
}
