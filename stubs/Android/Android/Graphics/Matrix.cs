// Stand-in for Mono.Android's Android.Graphics.Matrix over System.Drawing: a 2D transform.
using System.Drawing.Drawing2D;

namespace Android.Graphics
{
    public class Matrix
    {
        internal System.Drawing.Drawing2D.Matrix Transform { get; } = new System.Drawing.Drawing2D.Matrix();

        /// <summary>
        /// Follows the transform with a clockwise rotation about the origin, in degrees.
        /// </summary>
        public bool PostRotate(float degrees)
        {
            Transform.Rotate(degrees, MatrixOrder.Append);
            return true;
        }
    }
}
