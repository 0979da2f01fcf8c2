/*
 * Hosts a DateTimePicker inside an OverlayForm and re-raises the picker's result through its own
 * DateTimePickerClicked event, closing the form after each result. Callers use SetValue before
 * showing the form. Clicking the form itself also reports the current value and then closes.
 */
using System;
using System.Windows.Forms;
using Resco.Controls.MessageBox;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class DateTimePickerWrapper : OverlayForm
    {
        public event DateTimePickerClickedEventHandler DateTimePickerClicked;

        private bool _disposed;

        private DateTimePicker _dateTimePicker = new DateTimePicker();

        public DateTimePickerWrapper()
        {
            SuspendLayout();

            var margin = Display.ScaleX(5);

            // The width is the screen width minus margin on each side. The vertical position
            // centres the picker; for example, a screen 640 high and a picker 436 high give y =
            // 102.
            _dateTimePicker.Size = new System.Drawing.Size(Display.ScreenWidth - 2*margin, Display.ScaleY(218));
            _dateTimePicker.Location = new System.Drawing.Point(margin, (Display.ScreenHeight - _dateTimePicker.Height)/2);
            _dateTimePicker.BorderStyle = BorderStyle.FixedSingle;
            _dateTimePicker.Name = "dateTimePicker";
            _dateTimePicker.TabIndex = 0;
            Controls.Add(_dateTimePicker);
            
            ResumeLayout(false);

            // Only subscribers added after construction can hear results, because nothing is
            // raised until a click.
            _dateTimePicker.DateTimePickerClicked += new DateTimePickerClickedEventHandler(DateTimePicker_Clicked);
        }

        public void SetValue(DateTime dateTime)
        {
            _dateTimePicker.Value = dateTime;
        }

        protected override void OnClick(EventArgs e)
        {
            if (DateTimePickerClicked != null)
                DateTimePickerClicked(this, new DateTimePickerClickedEventArgs(_dateTimePicker.Value));
            Close();
        }

        #region Clean-up
        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls skip the cleanup, but base.Dispose still runs
            // on every call.
            if (!_disposed)
            {
                _disposed = true;
                if (disposing)
                {
                    //UnSubscribe
                    _dateTimePicker.DateTimePickerClicked -= DateTimePicker_Clicked;
                    _dateTimePicker.Dispose();
                }
                _dateTimePicker = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        private void DateTimePicker_Clicked(object sender, DateTimePickerClickedEventArgs e)
        {
            if (DateTimePickerClicked != null)
            {
                // Cancel passes null, so no event is raised but the form still closes.
                if (e.DateTimeValue != null)
                    DateTimePickerClicked(this, new DateTimePickerClickedEventArgs(e.DateTimeValue));
            }
            Close();
        }
    }
}
