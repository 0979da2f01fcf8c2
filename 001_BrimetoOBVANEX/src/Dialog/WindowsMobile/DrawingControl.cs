/*
 * Captures freehand strokes as straight segments from mouse input, or shows a bitmap loaded from a
 * file. A mouse-down stores a start point, each move or mouse-up adds a segment from the previous
 * point and draws it at once, and mouse-up resets the previous point to the -1 sentinel. The
 * stored segments are replayed by OnPaint and by Save, which renders them on white as a JPEG the
 * size of the control. Load switches to image mode and turns input off until Clear re-enables
 * drawing and drops both the bitmap and the segments.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Brimeto.MGISSDK.Utilities;
using Brimeto.MGISSDK.Controls.WindowsMobile;

using System;
using System.IO;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class DrawingControl : UserControl
    {
        private readonly Pen _pen;
        /// <summary>
        /// X of -1 marks that no stroke is in progress; only X is tested.
        /// </summary>
        private Point _previousPoint;
        private readonly List<PointPair> _pointPairs;
        /// <summary>
        /// Set to false by Load, which makes mouse input and Save do nothing until Clear.
        /// </summary>
        private bool _isEnabled;
        private Bitmap _bitmap;
        private IContainer components;

        public bool IsDrawing
        {
            get
            {
                // Counts only recorded segments, so a loaded bitmap alone reports false.
                return _pointPairs.Count > 0;
            }
        }

        public bool IsBitmap
        {
            get
            {
                return _bitmap != null;
            }
        }


        public DrawingControl()
        {
            // The stroke width is scaled for the display rather than fixed at two pixels.
            _pen = new Pen( Color.Black, Display.ScaleX( 2 ) );

            _previousPoint = new Point()
            {
                X = -1,
                Y = -1
            };

            _pointPairs = new List<PointPair>();

            _isEnabled = true;

            InitializeComponent();
        }

        public void Load(string fileName)
        {
            // A missing file leaves the control's state unchanged.
            if (!File.Exists(fileName))
            {
                return;
            }

            _isEnabled = false;

            using (var fs = new FileStream(fileName, FileMode.Open))
            {
                _bitmap = new Bitmap(fs);
            }
        }

        public void Save(string fileName)
        {
            // After Load the existing file is left untouched.
            if (!_isEnabled)
            {
                return;
            }

            // The old file is removed first so that, if the stroke list is empty, no stale image
            // survives.
            File.Delete( fileName );

            if (_pointPairs.Count <= 0)
            {
                return;
            }

            // Segments are in client coordinates, so the image has the control's current size.
            using( var bitmap = new Bitmap(Width, Height) )
            {
                using( var graphics = Graphics.FromImage( bitmap ) )
                {
                    using( var fs = new FileStream(fileName, FileMode.Create) )
                    {
                        graphics.Clear( Color.White );
                        DrawPointPairs( graphics );

                        bitmap.Save( fs, ImageFormat.Jpeg );
                    }
                }
            }
        }

        public void Clear()
        {
            // Returns the control from image mode to drawing mode.
            _isEnabled = true;

            DisposeBitmap();

            _pointPairs.Clear();

            ClearPreviousPoint();

            Invalidate();
        }

        #region Private Implementation

        private void DisposeBitmap()
        {
            if (_bitmap != null)
            {
                _bitmap.Dispose();
                _bitmap = null;
            }
        }

        #region PreviousPoint

        private void ClearPreviousPoint()
        {
            SetPreviousPoint(-1, -1);
        }

        private void SetPreviousPoint(int x, int y)
        {
            _previousPoint.X = x;
            _previousPoint.Y = y;
        }

        #endregion PreviousPoint

        #region IHandlers

        protected override void OnMouseDown( MouseEventArgs e )
        {
            base.OnMouseDown( e );

            if( !_isEnabled )
            {
                return;
            }

            // Only starts a stroke; no segment is added until the pointer moves or is released.
            SetPreviousPoint( e.X, e.Y );
        }


        protected override void OnMouseMove( MouseEventArgs e )
        {
            base.OnMouseMove( e );

            if( !_isEnabled )
            {
                return;
            }

            AddPoint( e.X, e.Y );
        }


        protected override void OnMouseUp( MouseEventArgs e )
        {
            base.OnMouseUp( e );

            if( !_isEnabled )
            {
                return;
            }

            AddPoint( e.X, e.Y );

            // Ends the stroke so the next move without a press adds nothing.
            ClearPreviousPoint();
        }

        private void AddPoint(int x, int y)
        {
            // Ignores moves that arrive without a preceding mouse-down.
            if ( _previousPoint.X == -1 )
            {
                return;
            }

            // Drawing straight onto the control shows the segment immediately; storing it below
            // lets OnPaint redraw it later.
            using ( var g = CreateGraphics() )
            {
                g.DrawLine( _pen, _previousPoint.X, _previousPoint.Y, x, y );
            }

            var pointPair = new PointPair()
            {
                Point0 =
                {
                    X = _previousPoint.X,
                    Y = _previousPoint.Y
                },

                Point1 =
                {
                    X = x,
                    Y = y
                }
            };

            _pointPairs.Add( pointPair );

            // The end point becomes the start of the next segment, chaining the stroke.
            SetPreviousPoint( x, y );
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint(e);

            if ( _bitmap == null )
            {
                DrawPointPairs( e.Graphics );
            }
            else
            {
                // Centers the image; a 120-pixel bitmap in a 146-pixel control sits at 13, and a
                // larger one gets a negative offset and is cropped evenly on both sides.
                e.Graphics.DrawImage( _bitmap, ( Width - _bitmap.Width ) / 2,
                    ( Height - _bitmap.Height ) / 2 );
            }
        }

        private void DrawPointPairs( Graphics graphics )
        {
            foreach( var pointPair in _pointPairs )
            {
                graphics.DrawLine( _pen, pointPair.Point0.X, pointPair.Point0.Y,
                    pointPair.Point1.X, pointPair.Point1.Y );
            }
        }

        #endregion IHandlers

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }

                // Releases a loaded bitmap together with the designer components.
                DisposeBitmap();
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// The 146x146 size is given at 96 DPI and rescaled by the DPI auto-scale mode.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleDimensions = new SizeF( 96F, 96F );
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.White;
            BorderStyle = BorderStyle.Fixed3D;
            ForeColor = Color.Black;
            Name = "DrawingControl";
            Size = new Size( 146, 146 );

            ResumeLayout( false );
        }

        #endregion Private Implementation
    }
}
