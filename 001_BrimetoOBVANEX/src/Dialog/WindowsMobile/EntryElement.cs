/*
 * Wraps a UITextBox as an editable dialog entry, optionally with a range-sensor button to its
 * right. CreateValueControl builds the box with the stored value plus any unit hint, and
 * CreateElementContent lays it out and cuts long text down with an ellipsis. On focus the full
 * stored value comes back with the hint removed, and non-numeric text grows the box by its wrapped
 * line count. On losing focus the hint is added back, the text is committed to StringValue, and a
 * box that should be single-line collapses again. The original heights, captured on first focus,
 * and the _expanded flag link these steps.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Resco.UIElements;
using System.Drawing;
using Brimeto.MGISSDK.Utilities;
using System.Reflection;
using Brimeto.OBVANEX.WindowsMobile;
using Cirrious.MvvmCross.WindowsMobile.Views;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class EntryElement:StringElement
    { 
        /// <summary>
        /// Hidden measuring box created on first use by LineCount; it is never shown.
        /// </summary>
        private TextBox _lineCountTextBox;
        /// <summary>
        /// True while ResizeMultilineTextBox has grown the box past its original height, so the
        /// collapse code runs only after an expansion.
        /// </summary>
        private bool _expanded = false;
        private const int EM_GETLINECOUNT = 186;
        private UITextBox _valueTextBox = null;
        /// <summary>
        /// Heights captured on the first OnGotFocus; zero means not yet captured, and OnGotFocus
        /// uses that as its test.
        /// </summary>
        private int _originalContentPanelHeight;
        private int _originalValueHeight;
        /// <summary>
        /// Snapshot of ShowEllipsis taken in OnClick, before OnGotFocus clears it, so the resize
        /// step knows the shown text had been cut short.
        /// </summary>
        private bool _hasEllipsis;
        private int _caretPosition;
        public int MaxLength { get; set; }
        public bool Password { get; set; }
        public bool Numeric { get; set; }
        public NumericFormat NumberType { get; set; }
        public DistanceUnits DistanceUnits { get; set; }

        public enum NumericFormat
        {
            General,
            Length,
            Angle
        }

        public int DecimalPlaces { get; set; }
        public string Hint { get; set; }
        
        public EntryElement(string caption) : this(caption, null) 
        {
            
        }

        public EntryElement(string caption, string value) : base (caption, value)
        {
            // 32767 by default; CreateValueControl passes it to the text box.
            MaxLength = Int16.MaxValue;
            
        }

        public override void RequestFocus()
        {
            if (_valueTextBox != null)
                _valueTextBox.Focus();

        }

        public override bool Focused
        {
            get { return _valueTextBox.Focused; }
        }

        public void EndEdit()
        {
            this.StringValue = _valueTextBox.Text;
        }

        public void SelectAllText()
        {

            _valueTextBox.Select(0, _valueTextBox.Text.Length);
        }

        public void SelectNoText()
        {
            _valueTextBox.Select(0, 0);
        }

        [DllImport("coredll.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);


        protected override UIControl ValueControl
        {
            get
            {
                return _valueTextBox;
            }
        }

        protected override UIControl CreateValueControl(int width)
        {
            // The stored value is copied into the new box; afterwards a unit hint may be appended
            // for display only.
            string old = StringValue;
            _valueTextBox = new UITextBox();
            ApplyValueFormatting(_valueTextBox, width);
            _valueTextBox.Text = old;
            _valueTextBox.MaxLength = MaxLength;
            _valueTextBox.DefaultText = Hint;
            // OnGotFocus forces non-numeric boxes to multiline while editing, and OnLostFocus sets
            // this value from Lines again.
            _valueTextBox.Multiline = Lines > 1;
            _valueTextBox.AcceptsReturn = true;
            _valueTextBox.WordWrap = true;
            if(Password)
                _valueTextBox.PasswordChar = '*';
            // The hint is shown as a suffix. For Length it follows a space and for Angle it is
            // attached directly, e.g. "12.5" with hint "m" shows "12.5 m", and "45" with hint "°"
            // shows "45°".
            if (_valueTextBox.Text.Length > 0 && Hint != null) 
            { 
                if (NumberType == NumericFormat.Length)
                    _valueTextBox.Text += " " + Hint;
                else if (NumberType == NumericFormat.Angle)
                    _valueTextBox.Text += Hint;
            }
            // The box's events are routed to this element's overrides, so clicks and focus changes
            // on the box drive the element's behaviour.
            _valueTextBox.Click += new UIMouseEventHandler(uiTextBox_Click);
            _valueTextBox.GotFocus += uiTextBox_GotFocus;
            _valueTextBox.LostFocus += uiTextBox_LostFocus;
            _valueTextBox.KeyUp += uiTextBox_KeyUp;
            _valueTextBox.KeyPress += uiTextBox_KeyPress;
            return _valueTextBox;
        }

        protected override void CreateElementContent(UIPanel contentPanel)
        {
            // With the range sensor in use, the base content goes into an inner panel so that
            // panel can be narrowed, leaving room for a tappable sensor panel at the right edge.
            if (IsMeasurement && Element.IsRangeSensorAvailable && UseRangeSensor)
            {
                UIPanel elementPanel = new UIPanel();
                elementPanel.Width = contentPanel.Width;
                base.CreateElementContent(elementPanel);
                contentPanel.Height = elementPanel.Height;

                UIPanel rangeSensorPanel = new UIPanel();
                rangeSensorPanel.Height = elementPanel.Height;
                rangeSensorPanel.IsHitTestVisible = true;

                //Image
                ResourceHelper resourceHelper = new ResourceHelper(Assembly.GetExecutingAssembly(),
                    ResourceNamespace.Namespace_96DPI, ResourceNamespace.Namespace_192DPI);
                Bitmap image = resourceHelper.GetBitmapResource("ic_laser_form.png");

                UIImage uiImage = new UIImage();
                uiImage.AutoSize = true;
                uiImage.Image = image;
                uiImage.ImageTransparentColor = Color.White;

                //Separator
                int separatorHeight = (elementPanel.Height - 8);
                UIPanel separator = new UIPanel();
                separator.BackColor = ColorScheme.ElementInternalDivider;
                separator.AutoSize = false;
                separator.Size = new Size(DialogLayout.SeparatorLineThickness, separatorHeight);
                separator.Location = new Point(5, 3);
                separator.IsHitTestVisible = false;             

                //Resizing

                int imageWidth = image.Width/Display.ScaleX(1);
                int imageHeight = image.Height/Display.ScaleY(1);
                
                // Example: an image width of 24 with a separator of 1 gives 24 + 15 + 1 = 40. The
                // sensor panel is 40 wide at the right edge, and the element panel shrinks by 40.
                int rangeSensorPanelWidth = imageWidth + 15 + separator.Width;
                rangeSensorPanel.Width = rangeSensorPanelWidth;
                rangeSensorPanel.Location = new Point(contentPanel.Width - rangeSensorPanelWidth, 0);
                elementPanel.Width -= rangeSensorPanelWidth;
                // The first two children made by the base layout are narrowed too, so they do not
                // run under the sensor panel.
                elementPanel.Children[0].Width -= rangeSensorPanelWidth;
                elementPanel.Children[1].Width -= rangeSensorPanelWidth;
                uiImage.Location = new Point(10 + separator.Width, (rangeSensorPanel.Height - imageHeight) / 2);

                //Controls
                rangeSensorPanel.Children.Add(separator);
                rangeSensorPanel.Children.Add(uiImage);
                contentPanel.Children.Add(elementPanel);
                contentPanel.Children.Add(rangeSensorPanel);

                //Events
                rangeSensorPanel.Click += new UIMouseEventHandler(rangeSensorPanel_Click);
            }
            else
            {
                base.CreateElementContent(contentPanel);
            }
            // After layout, non-empty non-numeric text is cut down to fit the box width with
            // "...", and ShowEllipsis records whether that happened.
            if(this != null)
            if (_valueTextBox.Text != "" && Numeric == false)
                _valueTextBox.Text = FitText(_valueTextBox.Text, _valueTextBox, Display.ScaleX(1));
        }

        private void rangeSensorPanel_Click(object sender, UIMouseEventArgs e)
        {
            // The element is marked active before the sensor is launched for it.
            this.Active = true;
            Element.LaunchRangeSensor(this);
        }

        protected override void OnClick()
        {
            base.OnClick();
            // The caret is saved before focus is moved away and back, then restored so the user's
            // tap position survives.
            _caretPosition = _valueTextBox.SelectionStart;
            _hasEllipsis = this.ShowEllipsis;
            DialogView.GiveAwayFocus();
            _valueTextBox.Focus();
            _valueTextBox.SelectionStart = _caretPosition;
        }


        protected override void OnGotFocus()
        {
            // Focus events are ignored unless the dialog has made this the active element.
            if (DialogView.ActiveElement != this)
                return;
            base.OnGotFocus();
            // Original sizes are taken only once, before any expansion, so later resizes and
            // collapses measure from the unexpanded layout.
            if (_originalValueHeight == 0)
            {
                _originalContentPanelHeight = ContentPanel.Height;
                _originalValueHeight = _valueTextBox.Height;
            }
            // The shown text may be cut short or carry a hint, so it is replaced with the full
            // stored value before editing.
            _valueTextBox.Text = StringValue;
            ShowEllipsis = false;
            // ShiftKeyboard gets true only for an empty non-password box. For a password box it
            // always gets false.
            if (_valueTextBox.PasswordChar == 0)
            {
                DialogView.ShiftKeyboard(_valueTextBox.Text.Length == 0);
            } 
            else
            {
                DialogView.ShiftKeyboard(false);
            }
            // The unit hint is removed so only the number is edited, e.g. "12.5 m" becomes "12.5".
            if (_valueTextBox.Text.Length > 0 && Hint != null)
            { 
                if (NumberType == NumericFormat.Length || NumberType == NumericFormat.Angle)
                    _valueTextBox.Text = _valueTextBox.Text.Replace(Hint, "").Trim();
            }
            // Non-numeric text is edited as multiline, and the box is sized to its wrapped content
            // and scrolled into view.
            if (this != null && Numeric == false)
            {
                _valueTextBox.Multiline = true;
                ResizeMultilineTextBox();
                if(DialogView != null)
                    DialogView.ScrollActiveElementIntoView();
            }
         }

        /// <summary>
        /// Counts wrapped lines with a hidden TextBox given the same width, font and word wrap,
        /// since the line of the last character counts lines after wrapping. The box is created once, so it keeps
        /// the width the value box had at first use.
        /// </summary>
        private int LineCount
        {
            get
            {
                if (_lineCountTextBox == null)
                {
                    _lineCountTextBox = new TextBox();
                    _lineCountTextBox.Width = _valueTextBox.Width;
                    _lineCountTextBox.WordWrap = true;
                    _lineCountTextBox.Multiline = true;
                    _lineCountTextBox.Font = _valueTextBox.Font;
                }
                _lineCountTextBox.Text = _valueTextBox.Text;
                // Passing the index just past the last character gives the zero-based line of the
                // text's end. Adding 1 gives the count, e.g. text wrapping onto three lines gives
                // index 2, so 3.
                return _lineCountTextBox.GetLineFromCharIndex(_lineCountTextBox.Text.Length) + 1;
            }
        }

        private void ResizeMultilineTextBox()
        {
            int lineCount = LineCount;
            if (lineCount > 1)
            {
                _expanded = true;
                var control = new Control();
                var graph = control.CreateGraphics();
                // The text is measured as one unwrapped string, and that height is taken as one
                // line. Example: original height 20, line height 16 and 3 lines give 20 + 32 = 52,
                // and the content panel grows by the same 32.
                int textLineHeight = graph.MeasureString(_valueTextBox.Text, _valueTextBox.Font).ToSize().Height;
                _valueTextBox.Height = _originalValueHeight + ((textLineHeight) * (lineCount -1));
                this.ContentPanel.Height = _originalContentPanelHeight + _valueTextBox.Height - _originalValueHeight;
                // Called after every height change in this class.
                this.ContentHeightChanged();
                // When the text had been shown cut short, the caret goes to the end of the full
                // text and the next element is scrolled into view.
                if (_hasEllipsis)
                {
                    if (this.DialogView != null)
                        this.DialogView.ScrollNextElementIntoView();
                    _caretPosition = _valueTextBox.Text.Length;
                    _valueTextBox.SelectionStart = _caretPosition;
                    _valueTextBox.SelectionLength = 0;
                }
            } 
            else
            {
                // At one line, the box collapses back only if it had been expanded.
                if (_expanded)
                {
                    _expanded = false;
                    _valueTextBox.Height = _originalValueHeight;
                    this.ContentPanel.Height = this._originalContentPanelHeight;
                    ContentHeightChanged();
                }
            }
        }

        /// <summary>
        /// Measures the text against the control width times scale, minus 10 for margins. If it is
        /// too wide, a length is guessed in proportion and 3 characters are given up for "...".
        /// Then the string is shortened until it fits. Example: 40 characters measuring 300 in an
        /// area of 150 give 20, so 17 characters plus "...".
        /// </summary>
        private string FitText(string text, UIControl valueControl, int scale)
        {
            ShowEllipsis = false;
            Control control = new Control();
            var graph = control.CreateGraphics();
            float strWidth = graph.MeasureString(text, valueControl.Font).Width , areaWidth = valueControl.Width * scale - 10;  // Account for margins
            string fitText = text;
            if (strWidth > areaWidth)
            {
                // Width of the area vs. width of the string - how many charaters fit in the space
                int maxLen = (int)(fitText.Length * areaWidth / strWidth);  // should be an approximation
                fitText = fitText.Substring(0, maxLen - 3) + "...";
                while(graph.MeasureString(fitText, valueControl.Font).Width  > areaWidth)
                {
                    fitText = fitText.Substring(0, maxLen-- - 3) + "...";
                }
                ShowEllipsis = true;
            }
            return fitText;
        }

        protected override void OnLostFocus()
        {
            // Any hint is first removed and then added once, so focus changes never stack the
            // suffix.
            base.OnLostFocus();
            if (_valueTextBox.Text.Length > 0 && Hint != null)
            {
                if (NumberType == NumericFormat.Length || NumberType == NumericFormat.Angle)
                    _valueTextBox.Text = _valueTextBox.Text.Replace(Hint, "").Trim();
                if (NumberType == NumericFormat.Length)
                    _valueTextBox.Text += " " + Hint;
                else if (NumberType == NumericFormat.Angle)
                    _valueTextBox.Text += Hint;
            }
            // The selection is cleared, then the text, including any hint suffix, is written to
            // StringValue.
            SelectNoText();
            EndEdit();
            // An expanded box collapses only if Lines calls for a single line, and its text is
            // then cut to fit at scale 1.
            if (_expanded && this != null && Numeric == false)
            {
                _valueTextBox.Multiline = Lines > 1;
                if (!_valueTextBox.Multiline)
                {
                    _expanded = false;
                    _valueTextBox.Height = _originalValueHeight;
                    this.ContentPanel.Height = this._originalContentPanelHeight;
                    ContentHeightChanged();
                    _valueTextBox.Text = FitText(_valueTextBox.Text, _valueTextBox, 1);
                }
                
            }

        }

        void uiTextBox_Click(object sender, UIMouseEventArgs e)
        {
            OnClick();
        }

        void uiTextBox_GotFocus(object sender, EventArgs e)
        {
            OnGotFocus();
        }

        void uiTextBox_LostFocus(object sender, EventArgs e)
        {
            OnLostFocus();
        }

        private void uiTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Carriage return is swallowed so Enter never inserts a line break, even though
            // AcceptsReturn is set. Navigation on Enter is done in uiTextBox_KeyUp.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
            }
        }

        private void uiTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return is marked handled and passed on to the key-up logic.
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                uiTextBox_KeyUp(sender, e);
            }
        }

        private void uiTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Handle the Enter key on keyup, for same reason as with UIButton in CaptionElement
            // http://support.microsoft.com/kb/886977
            if (e.KeyCode == Keys.Return)
            {
                // move to next element if any else collapse keyboard
                this.EndEdit();
                // Enter moves on only when the next element is also an EntryElement, and the
                // keyboard is shown in that element's numeric mode. Otherwise the keyboard is
                // hidden.
                if (this.NextElement != null && NextElement is EntryElement)
                {
                    this.NextElement.Active = true;
                    _valueTextBox.SelectNextControl(true);
                    if(DialogView != null)
                        DialogView.ShowKeyboard(((EntryElement)this.NextElement).Numeric);
                }
                else
                {
                    if(DialogView != null)
                        DialogView.HideKeyboard();
                }

                if (this.DialogView != null)
                    this.DialogView.ScrollNextElementIntoView();
                e.Handled = true;
            }
            else if (e.KeyCode != Keys.ShiftKey )
            {
                if (_valueTextBox.PasswordChar == 0)
                {
                    DialogView.ShiftKeyboard(_valueTextBox.Text.Length == 0);
                    if (this != null && Numeric == false)
                    { 
                        ResizeMultilineTextBox();
                    }
                }
                else
                {
                    DialogView.ShiftKeyboard(false);
                }    
            }
        }

        //for formatting number
        public string FormatNumber(double number)
        {
            // Stays empty if NumberType matches none of the cases.
            var result = string.Empty;            

            switch (this.NumberType)
            {
                case NumericFormat.General:
                    // Invariant culture keeps "." as the decimal mark whatever the device locale,
                    // e.g. 1234.5 gives "1234.5".
                    result = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case NumericFormat.Length:                    
                    // Length values use the element's DistanceUnits and DecimalPlaces. Angles are
                    // formatted as decimal, with 0 passed as the last argument.
                    result = DistanceConverter.Format(number, DistanceUnits, DecimalPlaces);                    
                    break;
                case NumericFormat.Angle:
                    result = AngleConverter.Format(number, AngleConverter.AngleFormatOption.Decimal, 0);
                    break;                
            }
            return result;
        }
    }
}
