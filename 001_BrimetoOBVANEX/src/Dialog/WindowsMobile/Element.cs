using System;
using System.Drawing;
using System.Globalization;
using Resco.Drawing;
using Resco.UIElements;
using Brimeto.Hardware;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// Base of every dialog element. CreateUIElement builds a row of the full dialog width holding
    /// the active-element highlight bar and the framed content panel, then lets the subclass fill
    /// the content panel in CreateElementContent; the row's height follows the content panel.
    /// </summary>
    public class Element
    {
        private object _value;
        private string _caption;
        private bool _readOnly;
        private bool _visible = true;
        private bool _showElementFrame = true;
        private bool _active;
        private bool _isPositionElement;

        private UIPanel _elementPanel;
        private UIPanel _highlightPanel;
        private UIPanel _contentPanel;

        private static Bitmap _choiceIndicator;

        /// <summary>
        /// The caption label added by AddLabelToPanel, or null.
        /// </summary>
        protected UILabel _labelControl;

        /// <summary>
        /// The group this element is a child of, set by the dialog view; null at the top level.
        /// </summary>
        public Element groupElement;

        public event EventHandler Click;
        public event EventHandler GotFocus;
        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler ValueChanged;

        public Element(string caption)
            : this(caption, null)
        {
        }

        public Element(string caption, object value)
        {
            // Fields are written directly so no subclass override runs before its constructor.
            _caption = caption;
            _value = value;
        }

        #region Value and appearance

        public virtual object Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                    return;
                _value = value;
                OnValueChanged();
            }
        }

        public virtual string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                if (_labelControl != null)
                    _labelControl.Text = value;
            }
        }

        /// <summary>
        /// A read-only element ignores taps; an editable type also shows the read-only field colour.
        /// </summary>
        public virtual bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                ApplyContentAppearance();
            }
        }

        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (_elementPanel != null)
                    _elementPanel.Visible = value;
            }
        }

        /// <summary>
        /// With the frame the content is inset by the frame margin and bordered; without it the
        /// content starts at the left edge of the row.
        /// </summary>
        public virtual bool ShowElementFrame
        {
            get { return _showElementFrame; }
            set
            {
                _showElementFrame = value;
                ApplyContentAppearance();
            }
        }

        /// <summary>
        /// True for display-only types, which have no editor.
        /// </summary>
        public virtual bool IsReadOnlyElementType
        {
            get { return false; }
        }

        public virtual bool Focused
        {
            get { return _contentPanel != null && _contentPanel.Focused; }
        }

        public virtual void RequestFocus()
        {
            if (_contentPanel != null)
                _contentPanel.Focus();
        }

        /// <summary>
        /// Only one element of a dialog is active; the dialog view deactivates the previous one
        /// when Activated is raised.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active == value)
                    return;
                _active = value;
                if (_highlightPanel != null)
                    _highlightPanel.Visible = value;
                EventHandler handler = value ? Activated : Deactivated;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Dialog placement

        public MvxWindowsMobileDialogView DialogView { get; set; }

        public int PageIndex { get; set; }

        public Element NextElement { get; set; }

        public Element PrevElement { get; set; }

        /// <summary>
        /// The panel the element's row is added to.
        /// </summary>
        public UIPanel ParentPanel { get; set; }

        /// <summary>
        /// The row built by CreateUIElement, or null before it ran.
        /// </summary>
        public UIElement UIElement
        {
            get { return _elementPanel; }
        }

        protected UIPanel ContentPanel
        {
            get { return _contentPanel; }
        }

        /// <summary>
        /// Position rows start taller than the default row.
        /// </summary>
        protected bool IsPositionElement
        {
            set { _isPositionElement = value; }
        }

        public UIElement CreateUIElement()
        {
            _elementPanel = new UIPanel();
            _elementPanel.EnableScroll = false;
            _elementPanel.AutoSize = true;
            _elementPanel.Visible = _visible;

            // The bar sits in the frame margin left of the content and stretches to its height.
            _highlightPanel = new UIPanel();
            _highlightPanel.IsHitTestVisible = false;
            _highlightPanel.Layout = new ElementLayout(HAlignment.Left, VAlignment.Stretch,
                DialogLayout.ElementFrameTotalXMargin - DialogLayout.HighlightPanelWidth, 0, 0, 0, DialogLayout.HighlightPanelWidth, 0);
            _highlightPanel.BackColor = ColorScheme.ElementActiveHighlight;
            _highlightPanel.Visible = _active;

            _contentPanel = new UIPanel();
            _contentPanel.EnableScroll = false;
            _contentPanel.Size = new Size(DialogLayout.ElementContentWidth,
                _isPositionElement ? DialogLayout.PositionElementHeight : DialogLayout.DefaultElementHeight);
            _contentPanel.BorderColor = ColorScheme.ElementBorder;
            _contentPanel.Click += new UIMouseEventHandler(contentPanel_Click);
            ApplyContentAppearance();

            _elementPanel.Children.Add(_highlightPanel);
            _elementPanel.Children.Add(_contentPanel);
            CreateElementContent(_contentPanel);
            ContentHeightChanged();
            return _elementPanel;
        }

        /// <summary>
        /// Fills the content panel; the base adds the caption label.
        /// </summary>
        protected virtual void CreateElementContent(UIPanel contentPanel)
        {
            AddLabelToPanel(contentPanel);
        }

        /// <summary>
        /// Lays the row out again after the content panel changed its height.
        /// </summary>
        protected void ContentHeightChanged()
        {
            if (_elementPanel != null)
                _elementPanel.UpdateLayout();
        }

        private void ApplyContentAppearance()
        {
            if (_contentPanel == null)
                return;
            bool frame = ShowElementFrame;
            int margin = frame ? DialogLayout.ElementFrameTotalXMargin : 0;
            _contentPanel.Margin = new Thickness(margin, 0, margin, 0);
            _contentPanel.BorderThickness = frame ? DialogLayout.ElementBorderThickness : 0;
            _contentPanel.Enabled = !_readOnly;
            if (_readOnly && !IsReadOnlyElementType)
            {
                _contentPanel.BackgroundGradient = null;
                _contentPanel.BackColor = ColorScheme.ElementReadOnlyField;
            }
            else
            {
                // A frameless content (a group, an offset position row) draws its own background.
                _contentPanel.BackColor = Color.Transparent;
                _contentPanel.BackgroundGradient = frame ? new GradientColor(ColorScheme.ElementBackgroundStart,
                    ColorScheme.ElementBackgroundEnd, FillDirection.Vertical) : null;
            }
        }

        #endregion

        #region Content helpers

        protected UILabel AddLabelToPanel(UIPanel panel)
        {
            _labelControl = new UILabel();
            _labelControl.AutoSize = false;
            _labelControl.Font = DialogLayout.SmallRegularFont;
            _labelControl.ForeColor = ColorScheme.ElementStaticValueText;
            _labelControl.TextAlignment = Alignment.MiddleLeft;
            _labelControl.Size = new Size(panel.Width - 2 * DialogLayout.ElementContentXMargin, DialogLayout.LabelHeight);
            _labelControl.Location = new Point(DialogLayout.ElementContentXMargin, DialogLayout.LabelTop);
            _labelControl.Text = Caption;
            _labelControl.IsHitTestVisible = false;
            panel.Children.Add(_labelControl);
            return _labelControl;
        }

        /// <summary>
        /// Adds the icon at the top right of the panel.
        /// </summary>
        protected UIImage AddIconToPanel(UIPanel panel, Bitmap icon)
        {
            UIImage image = new UIImage();
            image.AutoSize = true;
            image.Image = icon;
            image.ImageTransparentColor = Color.White;
            image.IsHitTestVisible = false;
            image.Layout = new ElementLayout(HAlignment.Right, VAlignment.Top,
                0, DialogLayout.IconTopMargin, DialogLayout.IconXMargin, 0, 0, 0);
            panel.Children.Add(image);
            return image;
        }

        /// <summary>
        /// Adds a small down arrow in the right margin, telling that a tap opens a choice.
        /// </summary>
        protected void AddChoiceIndicatorToPanel(UIPanel panel)
        {
            if (_choiceIndicator == null)
            {
                Bitmap bitmap = new Bitmap(AutoScale(6), AutoScale(4));
                using (Graphics g = Graphics.FromImage(bitmap))
                using (SolidBrush brush = new SolidBrush(ColorScheme.ElementValueText))
                {
                    g.Clear(Color.White);
                    g.FillPolygon(brush, new Point[] { new Point(0, 0), new Point(bitmap.Width, 0), new Point(bitmap.Width / 2, bitmap.Height) });
                }
                _choiceIndicator = bitmap;
            }
            UIImage image = new UIImage();
            image.AutoSize = true;
            image.Image = _choiceIndicator;
            image.ImageTransparentColor = Color.White;
            image.IsHitTestVisible = false;
            image.Layout = new ElementLayout(HAlignment.Right, VAlignment.Center, 0, 0, 1, 0, 0, 0);
            panel.Children.Add(image);
        }

        /// <summary>
        /// Formats a value control on one line below the caption, as wide as the content less its
        /// margins.
        /// </summary>
        protected void ApplyValueFormatting(UIControl control, int width)
        {
            control.AutoSize = false;
            control.Font = DialogLayout.MediumBoldFont;
            control.ForeColor = ColorScheme.ElementValueText;
            control.HorizontalAlignment = HAlignment.Left;
            control.VerticalAlignment = VAlignment.Top;
            control.Size = new Size(width - 2 * DialogLayout.ElementContentXMargin, DialogLayout.ValueHeight);
            UILabel label = control as UILabel;
            if (label != null)
                label.TextAlignment = Alignment.MiddleLeft;
        }

        /// <summary>
        /// Formats plain wrapped text inset by the simple formatting margin on each side.
        /// </summary>
        protected void ApplySimpleTextFormatting(UIControl control, int width)
        {
            control.AutoSize = false;
            control.Font = DialogLayout.SmallRegularFont;
            control.ForeColor = ColorScheme.ElementStaticValueText;
            control.HorizontalAlignment = HAlignment.Left;
            control.VerticalAlignment = VAlignment.Top;
            control.Size = new Size(width - 2 * DialogLayout.SimpleFormattingMargin, DialogLayout.LabelHeightSmlFont);
            UILabel label = control as UILabel;
            if (label != null)
                label.TextAlignment = Alignment.MiddleLeft;
        }

        /// <summary>
        /// The width of the text on one line in the caption font.
        /// </summary>
        protected int GetLabelWidth(string text)
        {
            Font font = _labelControl != null ? _labelControl.Font : DialogLayout.SmallRegularFont;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
                return (int)Math.Ceiling(g.MeasureString(text ?? string.Empty, font).Width);
        }

        protected int AutoScale(int value)
        {
            return Display.ScaleY(value);
        }

        #endregion

        #region Events

        private void contentPanel_Click(object sender, UIMouseEventArgs e)
        {
            if (!_readOnly)
                OnClick();
        }

        /// <summary>
        /// Activates the element, then raises Click.
        /// </summary>
        protected virtual void OnClick()
        {
            Active = true;
            if (Click != null)
                Click(this, EventArgs.Empty);
        }

        protected virtual void OnGotFocus()
        {
            if (GotFocus != null)
                GotFocus(this, EventArgs.Empty);
        }

        protected virtual void OnLostFocus()
        {
        }

        protected void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Range sensor

        public bool IsMeasurement { get; set; }

        public bool UseRangeSensor { get; set; }

        /// <summary>
        /// True when the handheld offers a range (laser distance) sensor.
        /// </summary>
        public static bool IsRangeSensorAvailable
        {
            get { return SensorManager.Instance.GetDefaultSensor(SensorType.Range) != null; }
        }

        /// <summary>
        /// Takes the next reading of the range sensor and writes the distance into the element: a
        /// numeric entry formats it, any other element gets the distance in metres.
        /// </summary>
        public static void LaunchRangeSensor(Element element)
        {
            Sensor sensor = SensorManager.Instance.GetDefaultSensor(SensorType.Range);
            if (sensor != null)
                SensorManager.Instance.RegisterListener(new RangeReading(element), sensor, SensorDelay.Normal);
        }

        private class RangeReading : ISensorEventListener
        {
            private readonly Element _element;
            private bool _done;

            public RangeReading(Element element)
            {
                _element = element;
            }

            public void OnSensorChanged(SensorEvent evt)
            {
                if (_done || evt.Values.Length == 0)
                    return;
                _done = true;
                double distance = evt.Values[0];
                // Runs on the sensor thread, which holds the listener list: unregister and write
                // the value on the UI thread.
                _element.DialogView.BeginInvoke(new Action(delegate
                {
                    SensorManager.Instance.UnregisterListener(this);
                    EntryElement entry = _element as EntryElement;
                    if (entry != null)
                        entry.Value = entry.FormatNumber(distance);
                    else
                        _element.Value = distance.ToString(CultureInfo.InvariantCulture);
                }));
            }

            public void OnAccuracyChanged(Sensor sensor, int accuracy)
            {
            }
        }

        #endregion
    }
}
