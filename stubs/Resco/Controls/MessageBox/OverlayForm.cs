// Stand-in for Resco's OverlayForm: a borderless form over the whole screen that dialogs place their panels on.
using System.Drawing;
using System.Windows.Forms;

namespace Resco.Controls.MessageBox
{
    public class OverlayForm : Form
    {
        public OverlayForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            Bounds = Screen.PrimaryScreen.Bounds;
            BackColor = Color.DimGray;
        }
    }
}
