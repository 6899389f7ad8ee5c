/*
 * Models a straight arrow from a start point to an end point. Draw paints a shortened line and a
 * filled triangular head at the end point. Hit testing uses a separate cached region:
 * CreateObjects builds it by widening the line and head with a 7-pixel pen, and Invalidate
 * disposes it. Move, SetBounds and SetHandle all call Invalidate, so the next IsHitByPoint or
 * IsFullyInRectangle rebuilds the region from the new points. Saving writes the type name under
 * Type_|_0, then the two points and the base fields keyed by order number; the serialization
 * constructor reads them back through a throwaway instance.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Reflection;
using System.Globalization;

namespace DrawControl
{
	/// <summary>
	/// Represents the Arrow element on the Canvas
	/// </summary>
	[Serializable]
	public class GraphArrow : GraphBase
	{
		/// <summary>
		/// Tail of the arrow and handle 1.
		/// </summary>
		private Point _startPoint;
		/// <summary>
		/// Tip of the arrow, where the head is drawn; handle 2, and also the point returned for any
		/// handle number other than 1.
		/// </summary>
		private Point _endPoint;

		// Object for manipulations on the Canvas
		private GraphicsPath _path = null;
		/// <summary>
		/// Used only to widen the hit-test path, at a fixed width of 7 whatever penWidth is.
		/// </summary>
		private Pen _pen;
		/// <summary>
		/// Hit-test region built from the widened path; null until CreateObjects runs, and null
		/// again after Invalidate.
		/// </summary>
		private Region _region;

		/// <summary>
		/// Construct object
		/// </summary>
		public GraphArrow()
		{
			// A new arrow runs from (0,0) to (1,1), so its length is not zero before SetBounds or
			// SetHandle place it.
			_startPoint.X = 0;
			_startPoint.Y = 0;
			_endPoint.X = 1;
			_endPoint.Y = 1;

			// Copies the current latest pen colour and width and assigns a fresh stamp.
			Initialize();
		}
		
		/// <summary>
		/// Only inner use: Construct object while loading from file
		/// </summary>
		/// <param name="sx">Start X</param>
		/// <param name="sy">Start Y</param>
		/// <param name="ex">End X</param>
		/// <param name="ey">End Y</param>
		internal GraphArrow(int sx, int sy, int ex, int ey)
		{
			_startPoint.X = sx;
			_startPoint.Y = sy;
			_endPoint.X = ex;
			_endPoint.Y = ey;
			Initialize();
		}

		/// <summary>
		/// Construct graph arrow object from serialized info
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		/// <param name="context">StreamingContext object</param>
		protected GraphArrow(SerializationInfo info, StreamingContext context): base()
		{
			// Get back type
			string graphTypeName = info.GetString(
                string.Format(CultureInfo.InvariantCulture,
                    "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
                    GraphConsts.Type, 0));
			// Creates an instance of the saved type from this assembly by its full name, which
			// needs a public parameterless constructor; an unknown name gives null and the call
			// below throws. The order-0 keys are loaded into that instance and its points copied
			// here; InitSerialized then restores colour, width and stamp the same way.
			object graphObj = Assembly.GetExecutingAssembly().CreateInstance(
				graphTypeName);
			((GraphArrow)graphObj).LoadFromStream(info, 0);

			_startPoint.X = ((GraphArrow)graphObj)._startPoint.X;
			_startPoint.Y = ((GraphArrow)graphObj)._startPoint.Y;
			_endPoint.X = ((GraphArrow)graphObj)._endPoint.X;
			_endPoint.Y = ((GraphArrow)graphObj)._endPoint.Y;

			InitSerialized(info);
		}
		
		internal Point GetStartPoint()
		{
			return _startPoint;
		}

		internal Point GetEndPoint()
		{
			return _endPoint;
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

		/// <summary>
		/// Builds the hit-test geometry once and keeps it until Invalidate. The line and the same
		/// head triangle Draw paints go into one path, Widen turns it into the outline a 7-pixel
		/// pen would stroke, and that outline becomes the Region the hit tests query.
		/// </summary>
		protected void CreateObjects()
		{
			if (_path != null)
				return;

			_path = new GraphicsPath();
			_pen = new Pen(Color.Black, 7);

			// Path
			_path.AddLine(_startPoint.X, _startPoint.Y,
				_endPoint.X, _endPoint.Y);

            // Calculate the angles for the arrow
            int arrowSize = 10 + penWidth;
			// Angle of the vector pointing from the tip back to the tail; the head's two base
			// corners are placed along it.
			double rotation = Math.Atan2(_startPoint.Y-_endPoint.Y,
                _startPoint.X-_endPoint.X);
            double cosRotation = Math.Cos(rotation);
            double sinRotation = Math.Sin(rotation);

            Point[] points = new Point[3];
			points[0] = new Point(_endPoint.X, _endPoint.Y);
			// The corners sit arrowSize back from the tip and arrowSize/2 to either side. Example:
			// tail (0,0), tip (100,0) and penWidth 1 give arrowSize 11 and rotation π, so the
			// corners are (89,5) and (89,-5); the (int) casts truncate 5.5 to 5.
			points[1] = new Point(_endPoint.X - (int)(-arrowSize * cosRotation - (arrowSize / 2.0 * sinRotation)),
				 _endPoint.Y - (int)(-arrowSize * sinRotation + arrowSize / 2.0 * cosRotation));
			points[2] = new Point(_endPoint.X - (int)(-arrowSize*cosRotation+arrowSize / 2.0 * sinRotation), 
				_endPoint.Y +(int)(arrowSize / 2.0 * cosRotation + arrowSize * sinRotation));
			_path.AddPolygon(points);

			// Widen replaces the path with the outline of its stroke, so the region is a band
			// around the line rather than a hairline.
			_path.Widen(_pen);

			_region = new Region(_path);
		}

		/// <summary>
		/// Disposes and nulls the cached path, pen and region so that CreateObjects rebuilds them
		/// on the next hit test.
		/// </summary>
		protected void Invalidate()
		{
			if (_path != null)
			{
				_path.Dispose();
				_path = null;
			}
			if (_pen != null)
			{
				_pen.Dispose();
				_pen = null;
			}
			if (_region != null)
			{
				_region.Dispose();
				_region = null;
			}
		}

		internal override void Draw(Canvas canvas, Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;

			try
			{
                double arrowLift;
                double vectorLength;
                Point[] vertices;
				Pen pen;
				SolidBrush brush;

                // Calculate the lift based upon the angle of the arrow
                int catOne, catTwo;
                catOne = _startPoint.X - _endPoint.X;
                catTwo = _startPoint.Y - _endPoint.Y;

                // Pulls the drawn line end back from the tip by penWidth along the line. Example:
                // tail (0,0), tip (100,0), width 4 gives length 100 and ratio 0.04, so catOne is 4
                // and the line ends at (96,0). When tail equals tip the length is 0, the ratio is
                // infinite or NaN, Convert.ToInt16 throws, and the catch leaves the arrow undrawn.
                vectorLength = Math.Sqrt(Math.Pow(catOne, 2) + Math.Pow(catTwo, 2));
                arrowLift = penWidth / vectorLength;

                // Sqrt(Pow(Abs(d),2)) is just |d|; Convert.ToInt16 rounds to the nearest integer,
                // with ties to even, rather than truncating.
                catOne = Convert.ToInt16(arrowLift * Math.Sqrt(Math.Pow(Math.Abs(_startPoint.X - _endPoint.X), 2)));
                catTwo = Convert.ToInt16(arrowLift * Math.Sqrt(Math.Pow(Math.Abs(_startPoint.Y - _endPoint.Y), 2)));

                // The sign checks move the end toward the tail on each axis; an axis on which both
                // points are equal is left unchanged.
                int drawX = _endPoint.X, drawY = _endPoint.Y;

                // Add the correct amount of lift to the end of the line
                if (_startPoint.X < _endPoint.X)
                     drawX -= catOne;
                else if (_startPoint.X > _endPoint.X)
                     drawX += catOne;

                if (_startPoint.Y < _endPoint.Y)
                     drawY -= catTwo;
                else if (_startPoint.Y > _endPoint.Y)
                     drawY += catTwo;

                // Draw the line itself
                pen = new Pen(penColor, penWidth);
                g.DrawLine(pen, _startPoint.X, _startPoint.Y,
                    drawX, drawY);
				pen.Dispose();

                // Uses the same head formulas as CreateObjects, so the painted triangle and the
                // hit region agree; changing one means changing the other.
                int arrowSize = 10 + penWidth;

                // Calculate the angles for the arrow
                double rotation = Math.Atan2(_startPoint.Y - _endPoint.Y,
                    _startPoint.X - _endPoint.X);
                double cosRotation = Math.Cos(rotation);
                double sinRotation = Math.Sin(rotation);

                vertices = new Point[3];
                vertices[0] = new Point(_endPoint.X, _endPoint.Y);
                vertices[1] = new Point(_endPoint.X - (int)(-arrowSize * cosRotation - (arrowSize / 2.0 * sinRotation)),
                     _endPoint.Y - (int)(-arrowSize * sinRotation + arrowSize / 2.0 * cosRotation));
                vertices[2] = new Point(_endPoint.X - (int)(-arrowSize * cosRotation + arrowSize / 2.0 * sinRotation),
                    _endPoint.Y + (int)(arrowSize / 2.0 * cosRotation + arrowSize * sinRotation));

				brush = new SolidBrush(penColor);
				g.FillPolygon(brush, vertices);
				brush.Dispose();
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Shifts both points by the same offset; Invalidate drops the stale hit region.
		/// </summary>
		internal override void Move(int xOffset, int yOffset)
		{
			_startPoint.X += xOffset;
			_startPoint.Y += yOffset;
			_endPoint.X += xOffset;
			_endPoint.Y += yOffset;

			Invalidate();
		}

		internal override void SetBounds(int x1, int y1, int x2, int y2)
		{
			_startPoint.X = x1;
			_startPoint.Y = y1;
			_endPoint.X = x2;
			_endPoint.Y = y2;

			Invalidate();
		}

		/// <summary>
		/// Handle 1 returns the tail; every other number, 0 included, returns the tip.
		/// </summary>
		internal override Point GetHandle(int handleNumber)
		{
			if (handleNumber == 1)
				return _startPoint;
			else
				return _endPoint;
		}

		internal override void SetHandle(Point point, int handleNumber)
		{
			if (handleNumber == 1)
				_startPoint = point;
			else
				_endPoint = point;

			Invalidate();
		}

		/// <summary>
		/// Normalised box of the two points, ignoring the head and the pen width. Example: tail
		/// (50,10) and tip (20,40) give location (20,10) and size 30×30; a horizontal arrow has
		/// height 0.
		/// </summary>
		internal override Rectangle GetBounds()
		{
			int x1 = _startPoint.X;
			int y1 = _startPoint.Y;
			int x2 = _endPoint.X;
			int y2 = _endPoint.Y;

			Point location = new Point((x1 < x2 ? x1 : x2), (y1 < y2 ? y1 : y2));
			Size size = new Size(Math.Abs(x2 - x1), Math.Abs(y2 - y1));

			return new Rectangle(location, size);
		}

		/// <summary>
		/// The repaint area is the whole canvas rather than the arrow's box.
		/// </summary>
		internal override Rectangle GetDrawingArea(Canvas canvas)
		{
			return canvas.Bounds;
		}

		/// <summary>
		/// Handles are tested first, and only while selected: 1 or 2 when the point lies in the 6×6
		/// square centred on the tail or tip. Otherwise the result is 0 for a hit on the widened
		/// body and -1 for a miss.
		/// </summary>
		internal override int GetHandleNumberForPoint(Point point)
		{
			if (IsSelected())
			{
				for (int i = 1; i <= HandleCount; i++)
				{
					if (GetHandleRectangle(i).Contains(point))
						return i;
				}
			}
			if (IsHitByPoint(point))
				return 0;

			return -1;
		}

		internal override bool IsHitByPoint(Point point)
		{
			// Builds the region on demand, because Invalidate may have cleared it. The outline test
			// finds the line where GraphicsPath.Widen does nothing (libgdiplus, Mono).
			CreateObjects();
			return _region.IsVisible(point) || _path.IsOutlineVisible(point, _pen);
		}

		internal override bool IsFullyInRectangle(Rectangle rectangle)
		{
			// Region.IsVisible(Rectangle) is true when any part of the rectangle overlaps the
			// region, so a rectangle that only touches the arrow's band returns true.
			CreateObjects();
			return _region.IsVisible(rectangle);
		}

		public override void GetObjectData(SerializationInfo info, 
			StreamingContext context)
		{
			// The type name always goes under the order-0 key, which the serialization
			// constructors read back.
			info.AddValue(
                string.Format("{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
                    GraphConsts.Type, 0),
				GetType().FullName);
			SaveToStream(info, 0);
		}

		protected override void SaveToStream(SerializationInfo info, 
			int orderNumber)
		{
			// Each key is name, delimiter, order: Start with order 0 becomes Start_|_0. Points are
			// stored as values and read back with typeof(Point).
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Start, orderNumber),
				_startPoint);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.End, orderNumber),
				_endPoint);
			SaveBaseObjectsToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, 
			int orderNumber)
		{
			// Reads exactly the keys SaveToStream wrote, so the order number must match.
			_startPoint = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Start, orderNumber), typeof(Point));
			_endPoint = (Point)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
				GraphConsts.End, orderNumber), typeof(Point));

			LoadBaseObjectsFromStream(info, orderNumber);
		}
	}
}
