using System;
using System.Drawing;
using Resco.UIElements;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// Read-only text element that shows an optional caption above a value label, or wrapped plain
    /// text when SimpleTextOnly is set.
    /// </summary>
    public class StringElement : Element
    {
        #region Caption text elements for single text line element

        private UILabel _valueControl;
        private string _stringValue;
        /// <summary>
        /// Set when creating the content. Any extra lines required to display the Caption (preDefined if we create them manually)
        /// </summary>
        private int _extraLines;
        /// <summary>
        /// The top offset required for the value when there are extra lines.
        /// </summary>
        private int _valueTop;

        /// <summary>
        /// Only used when Lines > 1. This is the number of lines the Element will be created with 
        ///  (AutoSize is not used when the number of lines > 1 in this instance).
        /// </summary>
        public int Lines { get; set; }

        #endregion

        public bool SimpleTextOnly { get; set; }

        /// <summary>
        /// A caption-only element starts with a null value.
        /// </summary>
        public StringElement(string caption)
            : this(caption, null)
        {
            SimpleTextOnly = false;
        }

        #region Property for advanced value content

        private Font _fontStyle = DialogLayout.MediumBoldFont;
        private string _fullControlText = "";

        public StringElement(string caption, string value)
            : base(caption, value)
        {
            Lines = 1; //by default autosize
            SimpleTextOnly = false;
            _stringValue = value;
        }

        #endregion

        /// <summary>
        /// Only the exact StringElement type counts as read-only, so subclasses that add an editor
        /// report false without overriding this.
        /// </summary>
        public override bool IsReadOnlyElementType
        {
            //Display elements do not have an editor
            get { return (GetType() == typeof(StringElement)); }
        }

        #region Overridden element value handling

        public override object Value
        {
            get { return StringValue; }
            set
            {
                // Null is stored as an empty string so StringValue never hands null to the label.
                if (value == null)
                {
                    StringValue = string.Empty;
                    return;
                }
                StringValue = (string)value;
            }
        }

        public string ControlText
        {
            get
            {
                var control = ValueControl;
                if (control != null)
                    return control.Text;
                return string.Empty;
            }
        }

        public bool ShowEllipsis { get; set; }


        public string StringValue
        {
            // Once the label exists it is the source of truth, so reading the value refreshes the
            // cached copy from the control, or from the full text when ellipsis is on.
            get
            {
                var control = ValueControl;
                if (control != null)
                {
                    if (ShowEllipsis)
                        _stringValue = _fullControlText;
                    else
                        _stringValue = control.Text;
                }

                return _stringValue;
            }
            set
            {
                // Setting an equal value returns early and raises no ValueChanged event.
                if (_stringValue == value)
                    return;

                _stringValue = value;
                _fullControlText = value;

                var control = ValueControl;
                if (control != null)
                {
                    if (control.Text != _stringValue)
                        control.Text = _stringValue;
                }
                OnValueChanged();
            }
        }
        #endregion

        #region Element content view creation

        /// <summary>
        /// Set to control the style of control display (smaller Bolder when false and larger white when true).
        /// Defaults to Bold(false).
        /// </summary>
        /// <value></value>
        public Font FontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }

        protected virtual UIControl ValueControl
        {
            get { return _valueControl; }
        }

        protected override void CreateElementContent(UIPanel contentPanel)
        {
            bool hasCaptionText = !string.IsNullOrEmpty(Caption);
            var valueleft = DialogLayout.ElementContentXMargin;

            #region Caption Label text
            var width = contentPanel.Width;

            if (hasCaptionText)
            {
                AddLabelToPanel(contentPanel);

                // Extra caption lines are the caption pixel width divided by the panel width less
                // 14 pixels of margin, e.g. 500 / (240 - 14) = 2 extra lines.
                _extraLines = GetLabelWidth(_labelControl.Text) / (contentPanel.Width - 2 * DialogLayout.ElementContentXMargin);
                // The value sits ValueTopWithLabel (23) pixels down below a single-line caption and
                // LabelHeight (16) pixels lower per extra caption line, e.g. 2 extra lines give 55.
                _valueTop = DialogLayout.ValueTopWithLabel + (DialogLayout.LabelHeight * _extraLines);
                //LabelHeight is the height of each label line - expand the control to account for this new height
                _labelControl.Size = new Size(_labelControl.Size.Width, DialogLayout.LabelHeight + (DialogLayout.LabelHeight * _extraLines));
            }
            else if(SimpleTextOnly)
            {
                //In this mode the main text is all positioned lower down the page
                _extraLines = GetSimpleformattingLineCount(contentPanel);
                // Plain text starts at the top and is inset SimpleFormattingMargin (20) pixels on each side.
                _valueTop = 0;
                valueleft = DialogLayout.SimpleFormattingMargin;
            }
            else
                _valueTop = DialogLayout.ValueTopWithoutLabel; //the value text is located at the top of the panel
            #endregion

            #region value - added to panel
            var theValueControl = CreateValueControl(width);

            theValueControl.Location = new Point(valueleft, _valueTop);
            contentPanel.Children.Add(theValueControl);
            #endregion

            if (SimpleTextOnly)
            {
                // Plain text height is 10 pixels per wrapped line, with a minimum of 10.
                contentPanel.Height = _extraLines == 0 ? 10 : 10 + (10 * _extraLines);
                theValueControl.Size = new Size(ContentPanel.Width - (2 * valueleft), ContentPanel.Height);
                theValueControl.AutoSize = false;
                return;
            }

            if (!hasCaptionText)
            {
                contentPanel.Height = DialogLayout.DefaultElementHeight;
                return;
            }

            // A captioned element is StringElementHeight (50) pixels tall plus LabelHeight (16) per
            // extra caption line, e.g. 2 extra lines give 82.
            contentPanel.Height = _extraLines == 0 ? DialogLayout.StringElementHeight : DialogLayout.StringElementHeight + (DialogLayout.LabelHeight * _extraLines);
        }

        private int GetSimpleformattingLineCount(UIPanel contentPanel)
        {
            //Locate the element wrapping points
            var label = new UILabel();
            label.Text = StringValue;
            ApplySimpleTextFormatting(label, contentPanel.Width);

            // A throwaway label measures the text without touching the real value control.
            var completeWidth = GetLabelWidth(label.Text);
            var rowWidth = contentPanel.Width - (2 * DialogLayout.SimpleFormattingMargin);

            var valueDivision = (double)completeWidth / rowWidth;
            // The row count is rounded up, e.g. 2.1 rows becomes 3 and an exact 2.0 stays 2.
            var rowCount = Math.Ceiling(valueDivision);
            return Convert.ToInt32(rowCount);
        }

        /// <summary>
        /// Overridable in subclasses to allow alternative value renderers.
        /// </summary>
        /// <returns></returns>
        protected virtual UIControl CreateValueControl(int contentwidth)
        {
            var value = StringValue;

            _valueControl = new UILabel();

            if (!SimpleTextOnly)
            {
                ApplyValueFormatting(_valueControl, contentwidth);
                _valueControl.Font = _fontStyle;
            }
            else
            {
                ApplySimpleTextFormatting(_valueControl, contentwidth);
                _valueControl.Font = _fontStyle;
            }

            _valueControl.Text = value;
            // The label ignores taps so the element itself receives clicks.
            _valueControl.IsHitTestVisible = false; //only one control is allowed to process mouse clicks
            return _valueControl;
        }
        #endregion
    }
}
