/*
 * Checks the signature pad's round trip. Strokes drawn with simulated mouse events save as a JPEG
 * the size of the control, with dark ink on a light background. A loaded file makes the pad
 * display-only, so later strokes and Save leave the file as it was, and clearing then saving
 * removes the file. The temp name holds a fresh GUID, and the finally block deletes the file
 * whichever step fails.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Brimeto.OBVANEX.Dialog.WindowsMobile;
using Xunit;

namespace Brimeto.OBVANEX.WindowsMobile.Tests
{
    public class DrawingControlTests
    {
        private class Pad : DrawingControl
        {
            public void Stroke(params Point[] points)
            {
                // The first point is the press and the last is the release, with every point
                // between them a move. Two points give no moves, and one point presses and
                // releases at the same place.
                OnMouseDown(Args(points[0]));
                for (int i = 1; i < points.Length - 1; i++)
                    OnMouseMove(Args(points[i]));
                OnMouseUp(Args(points[points.Length - 1]));
            }

            private static MouseEventArgs Args(Point p)
            {
                return new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            }
        }

        [Fact]
        public void SavesTheSignatureAsJpegAndLoadsItBackForDisplayOnly()
        {
            string file = Path.Combine(Path.GetTempPath(), "obvanex-signature-" + Guid.NewGuid().ToString("N") + ".jpg");
            try
            {
                using (var form = new Form())
                using (var pad = new Pad { Size = new Size(100, 80) })
                {
                    form.Controls.Add(pad);
                    form.Show();
                    pad.Stroke(new Point(10, 40), new Point(50, 40), new Point(90, 40));
                    Assert.True(pad.IsDrawing);
                    pad.Save(file);
                }
                using (var saved = new Bitmap(file))
                {
                    Assert.Equal(new Size(100, 80), saved.Size);
                    // (50, 40) lies on the stroke drawn along y = 40, so it must be dark. (50, 10)
                    // is 30 pixels from the line and must stay nearly white.
                    Assert.True(saved.GetPixel(50, 40).GetBrightness() < 0.5f);
                    Assert.True(saved.GetPixel(50, 10).GetBrightness() > 0.9f);
                }

                // The bytes are read before loading, so the file can be compared after the
                // display-only Save.
                byte[] before = File.ReadAllBytes(file);
                using (var form = new Form())
                using (var pad = new Pad { Size = new Size(100, 80) })
                {
                    form.Controls.Add(pad);
                    form.Show();
                    pad.Load(file);
                    Assert.True(pad.IsBitmap);
                    // A loaded signature is shown, not drawn on: strokes and Save do nothing.
                    pad.Stroke(new Point(50, 5), new Point(50, 75));
                    Assert.False(pad.IsDrawing);
                    pad.Save(file);
                }
                Assert.Equal(before, File.ReadAllBytes(file));

                // A cleared signature saves as no file.
                using (var pad = new Pad())
                {
                    // This pad is never put on a shown form; it only loads, clears and saves.
                    pad.Load(file);
                    pad.Clear();
                    pad.Save(file);
                }
                Assert.False(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
