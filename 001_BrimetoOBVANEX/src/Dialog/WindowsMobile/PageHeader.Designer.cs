namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    partial class PageHeader
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiGPPage = new Resco.UIElements.UIGridPanel();
            this.uiElementPanelControl1 = new Resco.UIElements.Controls.UIElementPanelControl();
            this.uiElementPanelControl1.SuspendElementLayout();
            this.SuspendLayout();
            // 
            // uiGPPage
            // 
            this.uiGPPage.AllowedScrollDirection = Resco.UIElements.ScrollDirection.Horisontal;
            this.uiGPPage.BackColor = System.Drawing.Color.White;
            this.uiGPPage.BorderColor = System.Drawing.Color.DarkGray;
            this.uiGPPage.BorderThickness = 1;
            this.uiGPPage.Columns.Add(new Resco.UIElements.GridLinePosition(100D, Resco.UIElements.GridLineValueType.Percent, true));
            this.uiGPPage.Columns.Add(new Resco.UIElements.GridLinePosition(100D, Resco.UIElements.GridLineValueType.Percent, true));
            this.uiGPPage.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Left, Resco.UIElements.VAlignment.Top, 0, 0, 0, 0, 240, 40);
            this.uiGPPage.Name = "uiGPPage";
            this.uiGPPage.Rows.Add(new Resco.UIElements.GridLinePosition(100D, Resco.UIElements.GridLineValueType.Percent, true));
            this.uiGPPage.ScrollBarsVisibility = System.Windows.Forms.ScrollBars.None;
            // 
            // uiElementPanelControl1
            // 
            this.uiElementPanelControl1.BackColor = System.Drawing.Color.White;
            this.uiElementPanelControl1.Children.Add(this.uiGPPage);
            this.uiElementPanelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiElementPanelControl1.Name = "uiElementPanelControl1";
            this.uiElementPanelControl1.Size = new System.Drawing.Size(240, 42);
           // 
            // PageHeader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.uiElementPanelControl1);
            this.Name = "PageHeader";
            this.Size = new System.Drawing.Size(240, 42);
            this.uiElementPanelControl1.ResumeElementLayout(false);
            this.ResumeLayout(false);

        }
       #endregion

        private Resco.UIElements.UIGridPanel uiGPPage;
        private Resco.UIElements.Controls.UIElementPanelControl uiElementPanelControl1;
    }
}
