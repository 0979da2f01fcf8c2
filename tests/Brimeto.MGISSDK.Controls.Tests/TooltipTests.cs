/*
 * Drives the Tooltip control on a real form: tapping a hyperlink, tapping outside the tooltip,
 * keeping the tooltip inside its parent, and ImageButton's Pressed property. TappableTooltip
 * simulates a tap by calling the protected mouse-down and mouse-up handlers at one client point.
 * FirstLinkRect reads the first hyperlink's rectangle through reflection once the tooltip has
 * painted. Each form is placed at a fixed screen location, so screen and client points are
 * predictable.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

// Forms, capture and the current tooltip are shared by the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.MGISSDK.Controls.Tests
{
    public class TooltipTests
    {
        private class TappableTooltip : Tooltip
        {
            /// <summary>
            /// A left press and release at the same point with one click, the way a finger tap
            /// arrives.
            /// </summary>
            public void Tap(Point client)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, client.X, client.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, client.X, client.Y, 0));
            }
        }

        [Fact]
        public void TappingAHyperlinkClosesTheTooltipAndRunsItsCallbackWithTheAnchor()
        {
            using (var form = new Form { ClientSize = new Size(240, 240), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                form.Show();
                Point? reference = null;
                bool closed = false;
                var tip = new TappableTooltip { TitleText = "Point 12", BodyText = "Collected", ScreenLocation = form.PointToScreen(new Point(20, 20)) };
                tip.Closed += (s, e) => closed = true;
                tip.AddHyperlink("Open", (s, e) => reference = e.ReferencePoint);
                tip.Show(form);
                // Refresh paints the tooltip now, which is when the link rectangles get set, and
                // DoEvents then processes pending messages before the tap.
                tip.Refresh();
                Application.DoEvents();

                Rectangle r = FirstLinkRect(tip);
                // Taps the centre of the first link.
                tip.Tap(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));

                Assert.True(closed);
                // The callback's ReferencePoint is the screen location the tooltip was anchored
                // at.
                Assert.Equal(form.PointToScreen(new Point(20, 20)), reference);
            }
        }

        [Fact]
        public void TappingOutsideClosesTheTooltipAndPassesTheTapOnToTheControlBeneath()
        {
            using (var form = new Form { ClientSize = new Size(240, 240), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var button = new Button { Bounds = new Rectangle(150, 180, 80, 40) };
                int clicks = 0;
                button.Click += (s, e) => clicks++;
                form.Controls.Add(button);
                form.Show();
                bool called = false, closed = false;
                var tip = new TappableTooltip { TitleText = "Point 12", BodyText = "Collected", ScreenLocation = form.PointToScreen(new Point(20, 20)) };
                tip.AddHyperlink("Open", (s, e) => called = true);
                tip.Closed += (s, e) => closed = true;
                tip.Show(form);
                Application.DoEvents();

                // The button centre converted to the tooltip's client coordinates, so the tooltip
                // handles the tap even though it lands outside it.
                Point onButton = tip.PointToClient(button.PointToScreen(new Point(40, 20)));
                tip.Tap(onButton);

                Assert.True(closed);
                Assert.False(called);
                // The tap must reach the button beneath as exactly one Click.
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void ATooltipThatWouldHangOffTheRightStaysInsideItsParent()
        {
            // The form sits at x = 400 and the tooltip is anchored at client x = 150 of a 240-wide
            // client area with a long title, so an unadjusted tooltip would run past the right
            // edge.
            using (var form = new Form { ClientSize = new Size(240, 240), StartPosition = FormStartPosition.Manual, Location = new Point(400, 0) })
            {
                form.Show();
                var tip = new Tooltip { TitleText = "Point 12 on the north boundary", BodyText = "Collected" };
                tip.ScreenLocation = form.PointToScreen(new Point(150, 20));
                tip.Show(form);

                // Left and Right are compared with 0 and the 240-pixel client width, so the bounds
                // are expected in the form's client coordinates; the bounds string serves as the
                // failure message.
                Assert.True(tip.Left >= 0 && tip.Right <= 240, tip.Bounds.ToString());
            }
        }

        [Fact]
        public void SettingPressedRaisesClickAndKeepsTheValue()
        {
            int clicks = 0;
            var button = new ImageButton();
            button.Click += (s, e) => clicks++;

            button.Pressed = true;

            Assert.True(button.Pressed);
            Assert.Equal(1, clicks);
        }

        /// <summary>
        /// Expects at least one hyperlink and a tooltip that has already painted; renaming the
        /// field or the property makes these reflection calls fail.
        /// </summary>
        private static Rectangle FirstLinkRect(Tooltip tip)
        {
            // The links are internal; their rectangles are set when the tooltip paints.
            var links = (System.Collections.IList)typeof(Tooltip).GetField("_hyperlinks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tip);
            return (Rectangle)links[0].GetType().GetProperty("TextRect").GetValue(links[0]);
        }
    }
}
