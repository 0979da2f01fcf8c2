/*
 * Puts an action bar on a form, adds three buttons in one update batch, then clicks the centre of
 * each button with native mouse input. It checks that the click event reports the button names in
 * the order the buttons were added. The form is placed at the screen origin, so the computed
 * screen points land on the buttons.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.MGISSDK.Controls;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.OBVANEX.WindowsMobile.Tests
{
    public class ActionBarTests
    {
        [Fact]
        public void ClickedButtonsReportTheNamesTheyWereBuiltWith()
        {
            var clicked = new List<string>();
            using (var form = new Form { ClientSize = new Size(240, 60), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var bar = new ActionBar { Dock = DockStyle.Top };
                form.Controls.Add(bar);
                form.Show();
                // Paint the bar while the title button is still in it: the bottom bar layout below
                // takes the title out, and Mono would still deliver its queued paint.
                System.Windows.Forms.Application.DoEvents();
                bar.ButtonClick += (sender, e) => clicked.Add(e.Name);

                bar.BeginUpdate();
                bar.AddBackButton();
                bar.AddSaveButton();
                bar.AddNewButton();
                bar.EndUpdate();
                System.Windows.Forms.Application.DoEvents();

                var buttons = new List<ImageButton>();
                // The buttons sit in the bar's first child control, and any other controls there
                // are skipped. The count check catches a layout that lost a button or added an
                // extra one.
                foreach (Control control in bar.Controls[0].Controls)
                {
                    if (control is ImageButton)
                        buttons.Add((ImageButton)control);
                }
                Assert.Equal(3, buttons.Count);
                foreach (ImageButton button in buttons)
                {
                    // The native mouse calls press at screen positions, so each button's centre is
                    // converted from button coordinates first.
                    Point centre = button.PointToScreen(new Point(button.Width / 2, button.Height / 2));
                    Native.MouseDown(centre);
                    Native.MouseUp(centre);
                }
            }
            Assert.Equal(new[] { "Back", "Save", "New" }, clicked);
        }
    }
}
