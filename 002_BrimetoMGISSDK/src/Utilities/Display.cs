namespace Brimeto.MGISSDK.Utilities
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Display utilities for dealing with high DPI displays
	/// </summary>
	public class Display
	{
		/// <summary>
		/// Initialize screen values from GDI+ Graphics object.
		/// </summary>
		public static void Initialize(Graphics g)
		{
			// Both DPI setters also recompute their scaling factors. Until this runs, the defaults
			// of 96 DPI and a factor of 1 make every Scale and Unscale call return its input
			// unchanged.
			DpiX = g.DpiX;
			DpiY = g.DpiY;
		}

		/// <summary>
		/// Horizontal DPI
		/// </summary>
		public static float DpiX
		{
			get { return _dpiX; }
			set
			{
				_dpiX = value;
				// The factor is taken against 96 DPI, so 192 DPI gives 2.0 and 131 DPI gives about
				// 1.365.
				_scalingX = _dpiX / 96.0f;
			}
		}

		/// <summary>
		/// Vertical DPI
		/// </summary>
		public static float DpiY
		{
			get { return _dpiY; }
			set
			{
				_dpiY = value;
				_scalingY = _dpiY / 96.0f;
			}
		}

		/// <summary>
		/// Horizontal scaling factor used to size UI elements
		/// </summary>
		public static float ScalingX { get { return _scalingX; } }

		/// <summary>
		/// Vertical scaling factor used to size UI elements
		/// </summary>
		public static float ScalingY { get { return _scalingY; } }

		/// <summary>
		/// Takes a horizontal measurement in 96 DPI pixels and returns an equivalent value for the current DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static int ScaleX(int X)
		{
			// Rounds to the nearest integer. With a factor of 1.365, 10 becomes 13.65, which
			// rounds to 14.
			return (int)System.Math.Round(_scalingX * X);
		}

		/// <summary>
		/// Takes a vertical measurement in 96 DPI pixels and returns an equivalent value for the current DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static int ScaleY(int Y)
		{
			return (int)System.Math.Round(_scalingY * Y);
		}

		/// <summary>
		/// Takes a horizontal measurement in 96 DPI pixels and returns an equivalent value for the current DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static float ScaleX(float X)
		{
			return _scalingX * X;
		}

		/// <summary>
		/// Takes a vertical measurement in 96 DPI pixels and returns an equivalent value for the current DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static float ScaleY(float Y)
		{
			return _scalingY * Y;
		}

		/// <summary>
		/// Takes a horizontal measurement in current DPI pixels and returns an equivalent value at 96 DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static int UnscaleX(int X)
		{
			// Divides by the factor, so a DPI of zero would give a zero factor and a division by
			// zero. Rounding means Unscale(Scale(x)) need not return x exactly.
			return (int)System.Math.Round(X / _scalingX);
		}

		/// <summary>
		/// Takes a vertical measurement in current DPI pixels and returns an equivalent value at 96 DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static int UnscaleY(int Y)
		{
			return (int)System.Math.Round(Y / _scalingY);
		}

		/// <summary>
		/// Takes a horizontal measurement in current DPI pixels and returns an equivalent value at 96 DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static float UnscaleX(float X)
		{
			return X / _scalingX;
		}

		/// <summary>
		/// Takes a vertical measurement in current DPI pixels and returns an equivalent value at 96 DPI
		/// (Relies on a scaling factor that must have been calculated from the current DPI.)
		/// </summary>
		public static float UnscaleY(float Y)
		{
			return Y / _scalingY;
		}

		/// <summary>
		/// Screen width in current DPI pixels
		/// </summary>
		public static int ScreenWidth { get { return Screen.PrimaryScreen.Bounds.Width; } }

		/// <summary>
		/// Screen height in current DPI pixels
		/// </summary>
		public static int ScreenHeight { get { return Screen.PrimaryScreen.Bounds.Height; } }		

		#region Private Fields

		/// <summary>
		/// These defaults keep the DPI values and the scaling factors consistent before Initialize
		/// is called.
		/// </summary>
		private static float _dpiX = 96;
		private static float _dpiY = 96;
		private static float _scalingX = 1;
		private static float _scalingY = 1;

		#endregion
	}
}
