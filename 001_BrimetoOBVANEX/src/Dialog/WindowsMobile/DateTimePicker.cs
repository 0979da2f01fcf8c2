using System;
using System.Windows.Forms;
using Resco.UIElements;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// This dialog allows input of Date Times utilizing a Roller Panel
    /// </summary>
    public partial class DateTimePicker : UserControl
    {
        /// <summary>
        /// Raised with the chosen date for OK and Today, and with null for Cancel.
        /// </summary>
        public event DateTimePickerClickedEventHandler DateTimePickerClicked;

        /// <summary>
        /// Set or get the specified date and time value
        /// </summary>
        public DateTime Value 
        {
            get { return uiDateTimeRoller.Value; }
            set 
            { 
                uiDateTimeRoller.Value = value;
                // The weekday label is set here as well as in SelectionChanged so it stays in step
                // when the value is set from code.
                uiLabelWeekday.Text = value.DayOfWeek.ToString();
            }
        }

        public DateTimePicker()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// The roller and button row are stretched to the panel width, and the buttons are pinned
        /// to the bottom edge, whenever the panel is resized.
        /// </summary>
        private void uiElementPanelControl1_Resize(object sender, EventArgs e)
        {
            //Set the width of the Date time roll to fit the max roll width
            uiDateTimeRoller.Width = uiElementPanelControl1.Width;
            uiDateTimeRoller.Location = new System.Drawing.Point(0, uiDateTimeRoller.Location.Y);
            uiGridPanelButtons.Width = uiElementPanelControl1.Width;
            uiGridPanelButtons.Location = new System.Drawing.Point(0, uiElementPanelControl1.Height - uiGridPanelButtons.Height);
        }

        #region Event Handlers
        /// <summary>
        /// OK Button Clicking handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButtonOK_Click(object sender, Resco.UIElements.UIMouseEventArgs e)
        {
            if (DateTimePickerClicked != null)
                DateTimePickerClicked(this, new DateTimePickerClickedEventArgs(uiDateTimeRoller.Value));
        }

        /// <summary>
        /// Today Button Clicking handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButtonToday_Click(object sender, Resco.UIElements.UIMouseEventArgs e)
        {
            // Today returns the current date and time straight away, without moving the roller.
            if (DateTimePickerClicked != null)
                DateTimePickerClicked(this, new DateTimePickerClickedEventArgs(System.DateTime.Now));
        }

        /// <summary>
        /// Cancel Button Clicking handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButtonCancel_Click(object sender, Resco.UIElements.UIMouseEventArgs e)
        {
            // A null value tells listeners the picker was cancelled.
            if (DateTimePickerClicked != null)
                DateTimePickerClicked(this, new DateTimePickerClickedEventArgs(null));
        }

        private void uiDateTimeRoller_SelectionChanged(object sender, EventArgs e)
        {
            uiLabelWeekday.Text = uiDateTimeRoller.Value.DayOfWeek.ToString();
        }
        #endregion
    }
}
