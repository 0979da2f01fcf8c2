namespace Brimeto.OBVANEX.WindowsMobile
{
    partial class ActionBar
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.backgroundPanel = new System.Windows.Forms.Panel();
            this.titleButton = new ImageButtonEx();
            this.backgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // backgroundPanel
            // 
            this.backgroundPanel.AutoScroll = false;
            this.backgroundPanel.Controls.Add(this.titleButton);
            this.backgroundPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.backgroundPanel.BackColor = System.Drawing.Color.FromArgb(70, 70, 70);
            this.backgroundPanel.Location = new System.Drawing.Point(0, 0);
            this.backgroundPanel.Name = "backgroundPanel";
            this.backgroundPanel.Size = new System.Drawing.Size(240, 30);
            // 
            // titleButton
            // 
            this.titleButton.Enabled = false;
            this.titleButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.titleButton.ForeColor = System.Drawing.Color.White;
            this.titleButton.Location = new System.Drawing.Point(8, 0);
            this.titleButton.Name = "titleButton";
            this.titleButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.titleButton.Size = new System.Drawing.Size(105, 30);
            this.titleButton.TabIndex = 1;
            this.titleButton.Text = "<placeholder>";
            this.titleButton.Click += new System.EventHandler(this.titleButton_Click);
            // 
            // ActionBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.backgroundPanel);
            this.Name = "ActionBar";
            this.Size = new System.Drawing.Size(240, 30);
            this.backgroundPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel backgroundPanel;
        private ImageButtonEx titleButton;
    }
}
