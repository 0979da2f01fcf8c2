using System;
using System.Drawing;
using System.Windows.Forms;

using Resco.UIElements;
using Resco.UIElements.Controls;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    partial class DateTimePicker
    {
        private System.ComponentModel.IContainer components = null;
        private UIElementPanelControl uiElementPanelControl1;
        private UILabel uiLabelWeekday;
        private UIDateTimeRoller uiDateTimeRoller;
        private UIGridPanel uiGridPanelButtons;
        private UIButton uiButtonOK;
        private UIButton uiButtonToday;
        private UIButton uiButtonCancel;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.uiElementPanelControl1 = new UIElementPanelControl();
            this.uiLabelWeekday = new UILabel();
            this.uiDateTimeRoller = new UIDateTimeRoller();
            this.uiGridPanelButtons = new UIGridPanel();
            this.uiButtonOK = new UIButton();
            this.uiButtonToday = new UIButton();
            this.uiButtonCancel = new UIButton();
            this.uiElementPanelControl1.SuspendElementLayout();
            this.SuspendLayout();
            // 
            // uiElementPanelControl1
            // 
            this.uiElementPanelControl1.AllowedScrollDirection = Resco.UIElements.ScrollDirection.None;
            this.uiElementPanelControl1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.uiElementPanelControl1.BorderThickness = ((byte)(1));
            this.uiElementPanelControl1.Children.Add(this.uiLabelWeekday);
            this.uiElementPanelControl1.Children.Add(this.uiDateTimeRoller);
            this.uiElementPanelControl1.Children.Add(this.uiGridPanelButtons);
            this.uiElementPanelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiElementPanelControl1.Name = "uiElementPanelControl1";
            this.uiElementPanelControl1.Size = new System.Drawing.Size(267, 270);
            this.uiElementPanelControl1.Resize += new EventHandler(this.uiElementPanelControl1_Resize);
            // 
            // uiLabelWeekday
            // 
            this.uiLabelWeekday.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.uiLabelWeekday.ForeColor = System.Drawing.Color.Gray;
            this.uiLabelWeekday.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Center, Resco.UIElements.VAlignment.Top, 0, 0, 126, 0, 81, 29);
            this.uiLabelWeekday.Name = "uiLabelWeekday";
            this.uiLabelWeekday.Text = "Monday";
            this.uiLabelWeekday.TextAlignment = Resco.Drawing.Alignment.MiddleCenter;
            // 
            // uiDateTimeRoller
            // 
            this.uiDateTimeRoller.AutoSize = false;
            this.uiDateTimeRoller.DefaultValueColor = System.Drawing.Color.Transparent;
            this.uiDateTimeRoller.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Center, Resco.UIElements.VAlignment.Top, 0, 33, 3, 0, 262, 196);
            this.uiDateTimeRoller.Name = "uiDateTimeRoller";
            this.uiDateTimeRoller.SelectedForeColor = System.Drawing.Color.RoyalBlue;
            this.uiDateTimeRoller.TabIndex = 1;
            this.uiDateTimeRoller.TitleFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.uiDateTimeRoller.SelectionChanged += new EventHandler(this.uiDateTimeRoller_SelectionChanged);
            // 
            // uiGridPanelButtons
            // 
            this.uiGridPanelButtons.AllowedScrollDirection = Resco.UIElements.ScrollDirection.None;
            this.uiGridPanelButtons.BackgroundImageLayout = Resco.UIElements.ImageLayout.Stretch;
            this.uiGridPanelButtons.BorderThickness = ((byte)(1));
            this.uiGridPanelButtons.BounceMode = Resco.UIElements.BounceMode.Disabled;
            this.uiGridPanelButtons.Children.Add(this.uiButtonOK, 0, 0);
            this.uiGridPanelButtons.Children.Add(this.uiButtonToday, 1, 0);
            this.uiGridPanelButtons.Children.Add(this.uiButtonCancel, 2, 0);
            this.uiGridPanelButtons.Columns.Add(new Resco.UIElements.GridLinePosition(100D, Resco.UIElements.GridLineValueType.Pixel, true));
            this.uiGridPanelButtons.Columns.Add(new Resco.UIElements.GridLinePosition(100D, Resco.UIElements.GridLineValueType.Pixel, true));
            this.uiGridPanelButtons.Columns.Add(new Resco.UIElements.GridLinePosition(100D, Resco.UIElements.GridLineValueType.Pixel, true));
            this.uiGridPanelButtons.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Center, Resco.UIElements.VAlignment.Bottom, 0, 0, 0, 2, 263, 33);
            this.uiGridPanelButtons.Name = "uiGridPanelButtons";
            this.uiGridPanelButtons.Rows.Add(new Resco.UIElements.GridLinePosition(100D, Resco.UIElements.GridLineValueType.Pixel, true));
            this.uiGridPanelButtons.TabIndex = 2;
            // 
            // uiButtonOK
            // 
            this.uiButtonOK.BackgroundImageLayout = Resco.UIElements.ImageLayout.Stretch;
            this.uiButtonOK.BorderThickness = ((byte)(2));
            this.uiButtonOK.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.uiButtonOK.IsFocusable = false;
            this.uiButtonOK.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Fill, Resco.UIElements.VAlignment.Fill, 0, 0, 0, 0, 87, 31);
            this.uiButtonOK.Name = "uiButtonOK";
            this.uiButtonOK.Text = "OK";
            this.uiButtonOK.Click += new Resco.UIElements.UIMouseEventHandler(this.uiButtonOK_Click);
            // 
            // uiButtonToday
            // 
            this.uiButtonToday.BackgroundImageLayout = Resco.UIElements.ImageLayout.Stretch;
            this.uiButtonToday.BorderThickness = ((byte)(2));
            this.uiButtonToday.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.uiButtonToday.IsFocusable = false;
            this.uiButtonToday.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Fill, Resco.UIElements.VAlignment.Fill, 0, 0, 0, 0, 87, 31);
            this.uiButtonToday.Name = "uiButtonToday";
            this.uiButtonToday.TabIndex = 1;
            this.uiButtonToday.Text = "Today";
            this.uiButtonToday.Click += new Resco.UIElements.UIMouseEventHandler(this.uiButtonToday_Click);
            // 
            // uiButtonCancel
            // 
            this.uiButtonCancel.BackgroundImageLayout = Resco.UIElements.ImageLayout.Stretch;
            this.uiButtonCancel.BorderThickness = ((byte)(2));
            this.uiButtonCancel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.uiButtonCancel.IsFocusable = false;
            this.uiButtonCancel.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Fill, Resco.UIElements.VAlignment.Fill, 0, 0, -3, 0, 90, 31);
            this.uiButtonCancel.Name = "uiButtonCancel";
            this.uiButtonCancel.TabIndex = 2;
            this.uiButtonCancel.Text = "Cancel";
            this.uiButtonCancel.Click += new Resco.UIElements.UIMouseEventHandler(this.uiButtonCancel_Click);
            // 
            // DateTimePicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.uiElementPanelControl1);
            this.Name = "DateTimePicker";
            this.Size = new System.Drawing.Size(267, 270);
            this.uiElementPanelControl1.ResumeElementLayout(false);
            this.ResumeLayout(false);

        }
    }
}
