namespace Brimeto.MGISSDK.Utilities
{
	using System.Drawing;
	using System.Collections.Generic;

	/// <summary>
	/// Utility functions for drawing
	/// </summary>
	public static class DrawingUtilities
	{
		/// <summary>
		/// Test to see if a polygon is entirely contained by a rectangle. This is
		/// useful for optimizing drawing.
		/// </summary>
		/// <param name="rectangle">The rectangle to test against.</param>
		/// <param name="devicePoints">An array of points that represent a polygon.</param>
		/// <returns>true if the polygon is contained by the rectangle.</returns>
		public static bool Contains(Rectangle rectangle, Point[] devicePoints)
		{
			foreach(Point p in devicePoints)
			{
				// The edges count as inside, because Right and Bottom are compared with ">" rather
				// than ">=". An empty array returns true.
				if(p.X < rectangle.Left || p.X > rectangle.Right || p.Y < rectangle.Top || p.Y > rectangle.Bottom)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Clip a polygon to a rectangle. This provides a pretty good speedup when drawing
		/// polygongs that are much larger than the display (an example would be the hightlight
		/// region of a parcel zoomed right in. The clipping passes 9/10 time as much as 
		/// drawing the entire hightlight region. With this routine, we only draw what is
		/// visible by clipping the polygon against the display rectangle.
		/// </summary>
		/// <param name="polygonToClip">An array of points representing a parron 100 x 100 region</param>
		/// <param name="clippingRectangle">The highlight region of the parcel.</param>
		/// <returns>Returns a polygon clipped to a given rectangle</returns>
		public static Point[] ClipPolygon(Point[] polygonToClip, Rectangle clippingRectangle)
		{
			// The clip works on a copy, so the caller's array is never changed.
			Point[] clippedPolygon = (Point[]) polygonToClip.Clone();

			// Each pass clips against one side, and its output feeds the next pass. A pass that
			// gets no points leaves them empty.
			ClipPlane(ref clippedPolygon, clippingRectangle, ClipSide.Left);
			ClipPlane(ref clippedPolygon, clippingRectangle, ClipSide.Right);
			ClipPlane(ref clippedPolygon, clippingRectangle, ClipSide.Top);
			ClipPlane(ref clippedPolygon, clippingRectangle, ClipSide.Bottom);
		
			return clippedPolygon;
		}

		/// <summary>
		/// Clip a polygon to a given side of a rectangle.
		/// </summary>
		/// <param name="polygonToClip">An array of points representing a parcel.</param>
		/// <param name="clippingRectangle">A rectangle to act as a highlight region</param>
		/// <param name="side">The side to clip.</param>
		private static void ClipPlane(ref Point[] polygonToClip, Rectangle clippingRectangle, ClipSide side)
		{
			List<Point> clippedPoints = new List<Point>();
			if (polygonToClip.Length == 0)
				return;

			// Starting from the last vertex makes the first edge the closing edge, so the polygon
			// is treated as closed.
			Point prev = polygonToClip[polygonToClip.Length - 1];

			foreach(Point curr in polygonToClip)
			{
				// Four cases per edge. Inside to inside keeps the current point. Outside to inside
				// adds the crossing point, then the current point. Inside to outside adds only the
				// crossing point. Outside to outside adds nothing.
				if(Inside(curr, clippingRectangle, side))
				{
					if(!Inside(prev, clippingRectangle, side))
					{
						clippedPoints.Add(Intersect(curr, prev, clippingRectangle, side));
					}

					clippedPoints.Add(curr);
				}
				else if(Inside(prev, clippingRectangle, side))
				{
					clippedPoints.Add(Intersect(prev, curr, clippingRectangle, side));
				}

				prev = curr;
			}

			polygonToClip = clippedPoints.ToArray();
		}

		/// <summary>
		/// Test to see if a given point lies within the highlight region.
		/// </summary>
		private static bool Inside(Point point, Rectangle rectangle, ClipSide side)
		{
			switch(side)
			{
				case ClipSide.Left:
					// Points lying exactly on an edge count as inside.
					return point.X >= rectangle.Left;
				case ClipSide.Right:
					return point.X <= rectangle.Right;
				case ClipSide.Top:
					return point.Y >= rectangle.Top;
				case ClipSide.Bottom:
					return point.Y <= rectangle.Bottom;
			}

			return false;
		}

		/// <summary>
		/// Returns the location of the intersection between a line and the highlight rectangle.
		/// </summary>
		/// <param name="point1">Point 1 of the line segment.</param>
		/// <param name="point2">Point 2 of the line segment.</param>
		/// <param name="rectangle">The highlight rectangle.</param>
		/// <returns>The point that represents the interection.</returns>
		private static Point Intersect(Point point1, Point point2, Rectangle rectangle, ClipSide side)
		{
			Point intersection = new Point(); // The point of intersection.

			// Line vertical or horizontal, no slope checks
			if(point1.X == point2.X || point1.Y == point2.Y)
			{
				switch(side)
				{
					case ClipSide.Left:
						intersection.X = rectangle.Left;
						intersection.Y = point1.Y;
						break;
					case ClipSide.Right:
						intersection.X = rectangle.Right;
						intersection.Y = point1.Y;
						break;	
					case ClipSide.Top:
						intersection.X = point1.X;
						intersection.Y = rectangle.Top;
						break;
					case ClipSide.Bottom:
						intersection.X = point1.X;
						intersection.Y = rectangle.Bottom;
						break;
				}
			}
			else
			{
				// The slope is negated here, and the intercept below uses the negated slope. This
				// gives the line as y = b - m*x.
				double m = ((double)(point2.Y - point1.Y) / (point2.X - point1.X)) * -1; // Slope
				// Example: from (0,0) to (10,10), m is -1 and b is 0. Clipping at Left = 5 gives y
				// = 0 - 5*(-1) = 5.
				double b = point1.Y + point1.X * m; // Intercept

				switch(side)
				{
					case ClipSide.Left:
						intersection.X = rectangle.Left;
						// The cast to int truncates toward zero, so the crossing point can be off
						// by up to one pixel.
						intersection.Y = (int)((b - intersection.X * m));
						break;
					case ClipSide.Right:
						intersection.X = rectangle.Right;
						intersection.Y = (int)((b - intersection.X * m));
						break;	
					case ClipSide.Top:
						intersection.Y = rectangle.Top;
						intersection.X = (int)((b - intersection.Y) / m);
						break;
					case ClipSide.Bottom:
						intersection.Y = rectangle.Bottom;
						intersection.X = (int)((b - intersection.Y) / m);
						break;
				}
			}

			return intersection;
		}

		/// <summary>
		/// The four sides we can clip against.
		/// </summary>
		private enum ClipSide
		{
			Left,
			Right,
			Top,
			Bottom,
		}
	}
}
