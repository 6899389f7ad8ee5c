/*
 * A freehand curve stored as an ordered list of points, with a left-top and a right-bottom corner
 * updated as points are added or moved. Draw strokes the points as straight segments, except that
 * a list of exactly two points is painted as a small filled square at the first point.
 * CreateObjects builds a matching cached hit-test region widened by a 7-pixel pen. Moving rewrites
 * every point and rebuilds both corners, and saving writes the point list, both corners and the
 * base fields under order-numbered keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Reflection;
using System.Globalization;

namespace DrawControl
{
	/// <summary>
	/// Represents the FreeHand element on the Canvas
	/// </summary>
	[Serializable]
	public class GraphFreeHand : GraphLine
	{
		// Data structure to store all points of the Curve object
		private ArrayList _pen = null;
		// Bounding rectangle of points
		private Point leftTopPoint = Point.Empty;
		/// <summary>
		/// Both corners start at (0,0) and change only through min/max comparisons against points,
		/// so the starting value takes part in the result.
		/// </summary>
		private Point rightBottomPoint = Point.Empty;

		/// <summary>
		/// Construct object
		/// </summary>
		public GraphFreeHand() : base()
		{
			_pen = new ArrayList();
			leftTopPoint = Point.Empty;
			rightBottomPoint = Point.Empty;

			Initialize();
		}
		
		/// <summary>
		/// Only inner use: Construct object while loading from file
		/// </summary>
		/// <param name="x1">X1</param>
		/// <param name="y1">Y1</param>
		/// <param name="x2">X2</param>
		/// <param name="y2">Y2</param>
		internal GraphFreeHand(int x1, int y1, int x2, int y2) : base()
		{
			// Seeds the list with two points, so the curve starts in the two-point square drawing
			// mode. The corners start from the first point and take the min and max with the
			// second.
			_pen = new ArrayList();
			_pen.Add(new Point(x1, y1));
			_pen.Add(new Point(x2, y2));

			leftTopPoint = (Point)_pen[0];
			SetBoundingPoint((Point)_pen[1]);
			rightBottomPoint = (Point)_pen[0];
			SetTransformBoundingPoint((Point)_pen[1]);

			Initialize();
		}

		/// <summary>
		/// Construct graph pen object from serialized info
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		/// <param name="context">StreamingContext object</param>
		protected GraphFreeHand(SerializationInfo info, 
			StreamingContext context)
		{
			// Get back type
			string graphTypeName = info.GetString(
                string.Format(CultureInfo.InvariantCulture,
                    "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
                    GraphConsts.Type, 0));
			object graphObj = Assembly.GetExecutingAssembly().CreateInstance(
				graphTypeName);
			((GraphFreeHand)graphObj).LoadFromStream(info, 0);

			// Takes over the point list of the throwaway instance, which is not used afterwards.
			_pen = ((GraphFreeHand)graphObj)._pen;

			leftTopPoint = ((GraphFreeHand)graphObj).leftTopPoint;
			rightBottomPoint = ((GraphFreeHand)graphObj).rightBottomPoint;
			InitSerialized(info);
		}

		/// <summary>
		/// Number of handles used to manipulate using mouse pointer
		/// </summary>
		internal override int HandleCount
		{
			get
			{
				return 2;
			}
		}

		#region Specific Read/Write Methods

		/// <summary>
		/// Get array of all points of the Curve object
		/// </summary>
		/// <returns></returns>
		internal ArrayList GetPen()
		{
			return _pen;
		}

		/// <summary>
		/// Moves the left-top corner to the smaller X and the smaller Y, each axis on its own, so
		/// the corner need not be one of the points.
		/// </summary>
		private void SetBoundingPoint(Point newValue)
		{
			leftTopPoint.X = (leftTopPoint.X < newValue.X) ?
				leftTopPoint.X : newValue.X;
			leftTopPoint.Y = (leftTopPoint.Y < newValue.Y) ?
				leftTopPoint.Y : newValue.Y;
		}

		/// <summary>
		/// Counterpart for the right-bottom corner, keeping the larger X and the larger Y.
		/// </summary>
		private void SetTransformBoundingPoint(Point newValue)
		{
			rightBottomPoint.X = (rightBottomPoint.X > newValue.X) ?
				rightBottomPoint.X : newValue.X;
			rightBottomPoint.Y = (rightBottomPoint.Y > newValue.Y) ?
				rightBottomPoint.Y : newValue.Y;
		}

		/// <summary>
		/// Add a new point to the curve object
		/// </summary>
		/// <param name="point">point with (x,y) coordinates</param>
		internal void AddNewPointToCurve(Point point)
		{
			// Points are appended in drawing order, and both corners widen to include the new one.
			// Example: corners (10,10)-(50,40) plus the point (60,5) become (10,5)-(60,40).
			_pen.Add(point);

			SetBoundingPoint(point);
			// Recalculate final bounding rectangle
			SetTransformBoundingPoint(point);
		}

		#endregion

		/// <summary>
		/// The path and region are cached until areaPath is null again.
		/// </summary>
		protected override void CreateObjects()
		{
			if (areaPath != null)
				return;

			areaPath = new GraphicsPath();
			IEnumerator myEnumerator;

			// Progressive line width 7, so it will be broder than tall drawed
			// curve with line witdh "penWidth" to receive mo exact result
			areaPen = new Pen(Color.Black, 7);

			// With exactly two points the hit area is a penWidth square at the first point,
			// widened by the 7-pixel pen, matching what Draw paints; the second point is not part
			// of it.
			if (_pen.Count == 2) // pen = 2 points , one line command only
			{
				Point lineStart = (Point)_pen[0];
				areaPath.AddRectangle(new Rectangle(lineStart.X, lineStart.Y,
					penWidth, penWidth));
				areaPath.Widen(areaPen);
			}
			else
			{
				// Copies all points into an array, in list order, for AddCurve.
				Point[] points = new Point[_pen.Count];
				myEnumerator = _pen.GetEnumerator();
				if (myEnumerator.MoveNext())
				{
					points[0] = (Point)myEnumerator.Current;
				}
				int x = 1;
				while (myEnumerator.MoveNext())
				{
					points[x] = (Point)myEnumerator.Current;
					x++;
				}
				// Tension 0 makes straight segments between the points; Flatten and then Widen
				// turn them into a stroked outline 7 pixels wide, whatever penWidth is.
				areaPath.AddCurve(points, 0);
				areaPath.Flatten();
				areaPath.Widen(areaPen);
			}

			// close the new area path
			areaPath.CloseFigure();
			// build the new area region
			areaRegion = new Region(areaPath);
		}

		internal override void Draw(Canvas canvas, Graphics g)
		{
			IEnumerator myEnumerator;

			g.SmoothingMode = SmoothingMode.HighQuality;

			#region One-Line curve
			// With exactly two points only a filled penWidth×penWidth square at the first point is
			// painted; first point (10,10) and width 3 fill (10,10)-(13,13), and the second point
			// is not drawn.
			if (_pen.Count == 2)
			{
				// Custom area with "penWidth" manipulate click area to make
				// possible to select it with non radically mouse moves
				SolidBrush cArea = new SolidBrush(penColor);
				Point lineStart = (Point)_pen[0];
				g.FillRectangle(cArea, lineStart.X, lineStart.Y,
					penWidth, penWidth);
				cArea.Dispose();
				// Final linearea have regular width, not a progressive as in
				// two line or more curves
				return;
			}
			#endregion

			Pen _curvepen = new Pen(penColor, penWidth);
			// The points are copied in list order; their count sets the array size.
			Point[] points = new Point[_pen.Count];
			myEnumerator = _pen.GetEnumerator();
			if (myEnumerator.MoveNext())
			{
				points[0] = (Point)myEnumerator.Current;
			}
			int x = 1;
			while (myEnumerator.MoveNext())
			{
				points[x] = (Point)myEnumerator.Current;
				x++;
			}
			// Tension 0 draws straight segments, the same shape CreateObjects uses for hit
			// testing.
			g.DrawCurve(_curvepen, points, 0);
			_curvepen.Dispose();	
		}
		
		internal override void Move(int xOffset, int yOffset)
		{
			// Re-seeds both corners from the moved first point; the loop then widens both with
			// every moved point.
			if (_pen.Count > 0)
			{
				leftTopPoint = new Point(((Point)_pen[0]).X + xOffset, ((Point)_pen[0]).Y + yOffset);
				rightBottomPoint = leftTopPoint;
			}
			// Moves a copy of the list, so that a copy made by Clone (Undo's) keeps its points
			_pen = new ArrayList(_pen);
			for (int i = 0; i < _pen.Count; i++)
			{
				// The ArrayList holds boxed Point structs, so each entry is replaced with a new
				// Point rather than changed in place.
				_pen[i] = new Point(((Point)_pen[i]).X + xOffset,
					((Point)_pen[i]).Y + yOffset);
				SetBoundingPoint((Point)_pen[i]);
				SetTransformBoundingPoint((Point)_pen[i]);
			}
			Invalidate();
		}

		internal override void SetBounds(int x1, int y1, int x2, int y2)
		{
			// Only x1 and y1 are used: the curve is translated, not scaled, so that its first
			// point lands there. Example: first point (5,8) and SetBounds(20,30,…) call
			// Move(15,22). The list must hold at least one point.
			Point startofCurve = (Point)_pen[0];
			Move(x1 - startofCurve.X, y1 - startofCurve.Y);
		}

		/// <summary>
		/// Handle 1 is the first point and any other number the last; the list must not be empty.
		/// </summary>
		internal override Point GetHandle(int handleNumber)
		{
			if (handleNumber == 1)
				return (Point)_pen[0];

			return (Point)_pen[_pen.Count - 1];
		}

		internal override void SetHandle(Point point, int handleNumber)
		{
		}

		internal override Rectangle GetBounds()
		{
			// Built from the tracked corners rather than by rescanning the points.
			Size size = new Size(Math.Abs(rightBottomPoint.X - leftTopPoint.X),
				Math.Abs(rightBottomPoint.Y - leftTopPoint.Y));
			return new Rectangle(leftTopPoint, size);
		}

		internal override Rectangle GetDrawingArea(Canvas canvas)
		{
			// Get original wider area
			Size size = new Size(
				Math.Abs(rightBottomPoint.X - leftTopPoint.X) + 20,
				Math.Abs(rightBottomPoint.Y - leftTopPoint.Y) + 20);
			// Pads the tracked box by 10 pixels on every side: corners (10,10) and (50,40) give
			// location (0,0) and size 60×50.
			Point location = leftTopPoint;
			location.X -= 10;
			location.Y -= 10;
			return new Rectangle(location, size);
		}

		public override void GetObjectData(SerializationInfo info, 
			StreamingContext context)
		{
			info.AddValue(
                string.Format("{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
                    GraphConsts.Type, 0),
				GetType().FullName);
			SaveToStream(info, 0);
		}

		protected override void SaveToStream(SerializationInfo info, 
			int orderNumber)
		{
			// The whole ArrayList of Points goes to the formatter as one value under GArray_|_n;
			// LoadFromStream casts it back to ArrayList.
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.GraphArray, orderNumber), _pen);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Start, orderNumber), leftTopPoint);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.End, orderNumber),	rightBottomPoint);
			SaveBaseObjectsToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, 
			int orderNumber)
		{
			// Reads the same three keys SaveToStream wrote, with the same order number, before the
			// base fields.
			_pen = (ArrayList)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.GraphArray, orderNumber), typeof(ArrayList));
			leftTopPoint = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
				GraphConsts.Start, orderNumber), typeof(Point));
			rightBottomPoint = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
				GraphConsts.End, orderNumber), typeof(Point));
			LoadBaseObjectsFromStream(info, orderNumber);
		}
	}
}
