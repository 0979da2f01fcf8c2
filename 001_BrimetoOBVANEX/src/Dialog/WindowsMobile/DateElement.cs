/*
 * A form element holds an optional date, shows it as short or long date text in a label, and opens
 * a date picker when tapped. Until the label is created the date lives only in the field; once it
 * exists, the label text is read back and parsed as the current value. A date chosen in the picker
 * is kept only if it falls within the allowed range, and then a value change is raised. Disposing
 * the element releases the picker.
 */
using System;
using System.Globalization;
using Resco.UIElements;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class DateElement : StringElement, IDisposable
    {
        DateTime? _dateTimeValue;
        DateElementFormat _format;
        DateTime _minDate;
        DateTime _maxDate;

        /// <summary>
        /// Default bounds for the range; SetRange can only move each bound inward from these.
        /// </summary>
        private readonly DateTime MINIMUM_DATE_VALUE = new DateTime(1753, 1, 1);
        private readonly DateTime MAXIMUM_DATE_VALUE = new DateTime(9997, 12, 31, 23, 59, 59);

        UILabel _valueDateTimeBox;
        DateTimePickerWrapper _dateTimePicker;
        private bool _disposed;

        public DateElement(string caption, object value, DateElementFormat format) 
            : base(caption)
        {
            _format = format;
            _minDate = MINIMUM_DATE_VALUE;
            _maxDate = MAXIMUM_DATE_VALUE;
            // The label does not exist yet, so this only stores the date in the field;
            // CreateValueControl formats it later.
            Value = value;
            _dateTimePicker = new DateTimePickerWrapper();
            _dateTimePicker.DateTimePickerClicked += DateTimePicker_Clicked;
        }

        public override object Value
        {
            get
            {
                return DateTimeValue;
            }
            set
            {
                DateTime? dtValue = null;
                if (value != null)
                {
                    // Strings must be in a culture-independent format here, unlike the label text,
                    // which is parsed with the current culture.
                    dtValue = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                }

                DateTimeValue = dtValue;
            }
        }

        public DateTime? DateTimeValue
        {
            get
            {
                // The label holds only the formatted date, so reading back after a round trip
                // gives midnight of that day; any time of day is lost.
                if (_valueDateTimeBox != null && _valueDateTimeBox.Text != string.Empty)
                {
                    _dateTimeValue = Convert.ToDateTime(_valueDateTimeBox.Text, CultureInfo.CurrentCulture);
                }

                return _dateTimeValue;
            }
            set
            {
                _dateTimeValue = value;
                if (_valueDateTimeBox != null && _dateTimeValue.HasValue)
                {
                    if (_format == DateElementFormat.Short)
                    {
                        _valueDateTimeBox.Text = _dateTimeValue.Value.ToShortDateString();
                        // Return so the long format below is not applied over the short one.
                        return;
                    }

                    _valueDateTimeBox.Text = _dateTimeValue.Value.ToLongDateString();
                }
                else if (_valueDateTimeBox != null)
                {
                    // A null value clears the label rather than leaving the previous date shown.
                    _valueDateTimeBox.Text = string.Empty;
                }
            }
        }

        public void SetRange(DateTime minValue, DateTime maxValue)
        {
            // Each bound is checked on its own, so an argument outside the default limits leaves
            // that bound as it was while the other can still change.
            if (minValue >= MINIMUM_DATE_VALUE)
            {
                _minDate = minValue;
            }

            if (maxValue <= MAXIMUM_DATE_VALUE)
            {
                _maxDate = maxValue;
            }
        }

        protected override void CreateElementContent(UIPanel contentPanel)
        {
            base.CreateElementContent(contentPanel);
            // Added after the base content, so the indicator is placed alongside the caption and
            // value.
            AddChoiceIndicatorToPanel(contentPanel);
        }

        protected override UIControl CreateValueControl(int width)
        {
            _valueDateTimeBox = new UILabel();
            ApplyValueFormatting(_valueDateTimeBox, width);
            _valueDateTimeBox.IsHitTestVisible = false; // a tap on the date reaches the content panel, which opens the picker
            // The setter could not format anything before the label existed, so the stored date is
            // written here using the same short or long rule.
            if (_dateTimeValue.HasValue)
            {
                if (_format == DateElementFormat.Short)
                {
                    _valueDateTimeBox.Text = _dateTimeValue.Value.ToShortDateString();
                }
                else
                {
                    _valueDateTimeBox.Text = _dateTimeValue.Value.ToLongDateString();
                }
            }
            else 
            {
                _valueDateTimeBox.Text = string.Empty;
            }

            return _valueDateTimeBox;
        }

        protected override void OnClick()
        {
            base.OnClick();

            // Reading DateTimeValue parses the label, so the picker opens on the date currently
            // shown.
            if (DateTimeValue.HasValue)
            {
                _dateTimePicker.SetValue(DateTimeValue.Value);
            }
            else 
            {
                // With no date set, the picker opens on the current date and time.
                _dateTimePicker.SetValue(DateTime.Now);
            }

            _dateTimePicker.ShowDialog();
        }

        void DateTimePicker_Clicked(object sender, DateTimePickerClickedEventArgs e)
        {
            // A date outside the range is refused.
            if (e.DateTimeValue < _minDate || e.DateTimeValue > _maxDate)
                return;
            // The setter refreshes the label before listeners are told the value changed.
            DateTimeValue = e.DateTimeValue;
            OnValueChanged();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Marking disposal first makes repeated Dispose calls do nothing.
                _disposed = true;
                if (disposing)
                {
                    _dateTimePicker.Dispose();
                }

                _dateTimePicker = null;
            }
        }
    }
}
