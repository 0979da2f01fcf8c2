/*
 * The base for on-screen keys: each holds its owning keyboard, rectangle, key code and colour
 * scheme, sends its code through Native when pressed, and draws a bevelled face. Draw paints a
 * light highlight path, then a dark outline, then a background fill inset by two units, picking
 * the fill colour from Enabled and Pressed. ImageKey calls base.Draw first and paints its bitmap
 * on top. RoundedBox supplies the cut-corner point list used for the outline.
 */
using System.Drawing;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Keyboard
{
    /// <summary>
    /// A key definition
    /// </summary>
    public abstract class Key
    {
        /// <summary>
        /// These fonts are created for each key instance and are available to subclasses for
        /// drawing labels.
        /// </summary>
        protected Font _font = new Font("Tahoma", 12, FontStyle.Bold);
        protected Font _fontSmall = new Font("Tahoma", 11, FontStyle.Bold);

        private bool _pressed;
        private bool _enabled = true;


        protected Key()
        {
        }

        /// <summary>
        /// Whether the key is pressed
        /// </summary>
        public bool Pressed
        {
            get
            {
                return _pressed;
            }
            set
            {
                if (_pressed != value)
                {
                    _pressed = value;
                }
            }
        }

        /// <summary>
        /// Whether the key is enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                }
            }
        }

        /// <summary>
        /// The parent keyboard
        /// </summary>
        public Keyboard Keyboard
        {
            get;
            protected set;
        }

        /// <summary>
        /// the cliping rectangle for the key
        /// </summary>
        public System.Drawing.Rectangle KeyRect
        {
            get;
            protected set;
        }

        /// <summary>
        /// The key to send when pressed
        /// </summary>
        public byte KeyCode
        {
            get;
            protected set;
        }

        public bool AlwaysShifted
        {
            get;
            set;
        }

        /// <summary>
        /// This must be set before Draw, because every drawing helper reads its colours from it;
        /// ImageKey assigns one in its constructor.
        /// </summary>
        public ButtonScheme KeyColorScheme
        {
            get;
            set;
        }

        /// <summary>
        /// Sends the defined keyboard message
        /// </summary>
        public void PressKey(bool shift)
        {
            // AlwaysShifted forces the shifted send even when the keyboard passes shift as false.
            if (shift || AlwaysShifted)
            {
                Native.ShiftSendKey(KeyCode);
            }
            else
            {
                Native.SendKey(KeyCode);
            }
        }

        /// <summary>
        /// Draws the key
        /// </summary>
        /// <param name="g">The Graphics object to render</param>
        public virtual void Draw(System.Drawing.Graphics g, bool shiftKeyDown)
        {
            // The order matters: the background fill comes last and covers the interior, so only
            // the highlight and outline strokes lying within two units of the edges stay visible.
            DrawHighlight(g);
            DrawOutline(g);
            DrawBackground(g);
        }


        #region helper functions

        private void DrawHighlight(System.Drawing.Graphics g)
        {
            // Traces a light bevel one unit inside the key edge along the top, right, bottom and
            // left sides, with short diagonals at the corners, ending one unit below its start
            // point.
            using (Pen highlightPen = new Pen(KeyColorScheme.LightBorder))
            {
                g.DrawLines(highlightPen, new Point[]
                            {
                                new Point(KeyRect.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2), KeyRect.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(1)),
                                new Point(KeyRect.X + KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(2), KeyRect.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(1)),
                                new Point(KeyRect.X + KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(1), KeyRect.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(2)),
                                new Point(KeyRect.X + KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(1), KeyRect.Y + KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(3)),
                                new Point(KeyRect.X + KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(3), KeyRect.Y + KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(1)),
                                new Point(KeyRect.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2), KeyRect.Y + KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(1)),
                                new Point(KeyRect.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(1), KeyRect.Y + KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(2)),
                                new Point(KeyRect.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(1), KeyRect.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(2)),
                                new Point(KeyRect.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2), KeyRect.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(1)),
                                new Point(KeyRect.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2), KeyRect.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(2))
                            });

                // Adds a second diagonal stroke at the lower-right corner, one unit further in
                // than the path's corner.
                g.DrawLine(highlightPen,
                        KeyRect.X + KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(2),
                        KeyRect.Y + KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(3),
                        KeyRect.X + KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(3),
                        KeyRect.Y + KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(2));
            }
        }
        private void DrawOutline(System.Drawing.Graphics g)
        {
            using (Pen pen = new Pen(KeyColorScheme.DarkBorder))
            {
                // The outline rectangle is two units narrower and shorter than KeyRect. At unit
                // scale, a 23-wide key at x 4 has its outline's right edge at 25, while the fill
                // covers x 6 through 24.
                DrawRoundedLine(g, pen, new Rectangle(KeyRect.X, KeyRect.Y, KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(2), KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(2)));
            }
        }
        private void DrawBackground(System.Drawing.Graphics g)
        {
            // Disabled takes precedence over pressed, so a disabled key shows BackgroundDisabled
            // even while Pressed is true.
            Color clr = KeyColorScheme.Background;

            if (!Enabled)
            {
                clr = KeyColorScheme.BackgroundDisabled;
            }
            else if (Pressed)
            {
                clr = KeyColorScheme.BackgroundSelected;
            }

            using (Brush brush = new SolidBrush(clr))
            {
                g.FillRectangle(brush,
                    KeyRect.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2),
                    KeyRect.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(2),
                    KeyRect.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(4),
                    KeyRect.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(4));
            }
        }


        /// <summary>
        /// Creates a Point[] for making a rounded rectangle
        /// </summary>
        private Point[] RoundedBox(Rectangle r)
        {
            // This traces an octagon with 2-pixel corner cuts, ending on its start point so that
            // DrawLines closes it.
            return new Point[] {
                    new Point(r.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2), r.Y),
                    new Point(r.X + r.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(2), r.Y),
                    new Point(r.X + r.Width, r.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(2)),
                    new Point(r.X + r.Width, r.Y + r.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(2)),
                    new Point(r.X + r.Width - Brimeto.MGISSDK.Utilities.Display.ScaleX(2), r.Y + r.Height),
                    new Point(r.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2), r.Y + r.Height),
                    new Point(r.X, r.Y + r.Height - Brimeto.MGISSDK.Utilities.Display.ScaleY(2)),
                    new Point(r.X, r.Y + Brimeto.MGISSDK.Utilities.Display.ScaleY(2)),
                    new Point(r.X + Brimeto.MGISSDK.Utilities.Display.ScaleX(2), r.Y) };
        }

        /// <summary>
        /// makes a rounded line
        /// </summary>
        private void DrawRoundedLine(System.Drawing.Graphics g, System.Drawing.Pen p, Rectangle r)
        {
            g.DrawLines(p, RoundedBox(r));
        }
        /// <summary>
        /// makes a rounded Rectangle
        /// </summary>
        private void DrawRoundedRectangle(System.Drawing.Graphics g, System.Drawing.Pen pen, Rectangle rect)
        {
            // DrawPolygon closes the shape itself, unlike the DrawLines call above, which depends
            // on the repeated end point.
            g.DrawPolygon(pen, RoundedBox(rect));
        }

        /// <summary>
        /// makes a filled in rounded rectangle
        /// </summary>
        private void FillRoundedRectangle(System.Drawing.Graphics g, System.Drawing.Brush brush, Rectangle rect)
        {
            g.FillPolygon(brush, RoundedBox(rect));
        }
        #endregion
    }
}
