/*
 * Models a straight line from a start point to an end point, the arrow without its head, and is
 * the base of the freehand curve. Hit testing uses a cached region: CreateObjects builds it by
 * widening the line with a 7-pixel pen, and Invalidate disposes it; a subclass builds its own
 * path in an override of CreateObjects and inherits the hit tests. Move, SetBounds and SetHandle
 * call Invalidate. Saving writes the type name under Type_|_0, then the two points and the base
 * fields keyed by order number; the serialization constructor reads them back through a
 * throwaway instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Reflection;
using System.Globalization;

namespace DrawControl
{
	/// <summary>
	/// Represents the Line element on the Canvas
	/// </summary>
	[Serializable]
	public class GraphLine : GraphBase
	{
		/// <summary>
		/// Handle 1
		/// </summary>
		private Point _startPoint;
		/// <summary>
		/// Handle 2
		/// </summary>
		private Point _endPoint;

		// Objects for hit testing on the Canvas, null until CreateObjects runs
		protected GraphicsPath areaPath = null;
		protected Pen areaPen;
		protected Region areaRegion;

		/// <summary>
		/// Construct object
		/// </summary>
		public GraphLine()
		{
			_startPoint = new Point(0, 0);
			_endPoint = new Point(1, 1);

			Initialize();
		}

		/// <summary>
		/// Only inner use: Construct object while loading from file
		/// </summary>
		internal GraphLine(int x1, int y1, int x2, int y2)
		{
			_startPoint = new Point(x1, y1);
			_endPoint = new Point(x2, y2);
			Initialize();
		}

		/// <summary>
		/// Construct graph line object from serialized info
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		/// <param name="context">StreamingContext object</param>
		protected GraphLine(SerializationInfo info, StreamingContext context): base()
		{
			// Get back type
			string graphTypeName = info.GetString(
				string.Format(CultureInfo.InvariantCulture,
					"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
					GraphConsts.Type, 0));
			object graphObj = Assembly.GetExecutingAssembly().CreateInstance(
				graphTypeName);
			((GraphLine)graphObj).LoadFromStream(info, 0);

			_startPoint = ((GraphLine)graphObj)._startPoint;
			_endPoint = ((GraphLine)graphObj)._endPoint;

			InitSerialized(info);
		}

		internal Point GetStartPoint()
		{
			return GetHandle(1);
		}

		internal Point GetEndPoint()
		{
			return GetHandle(2);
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
		/// Builds the hit-test objects once and keeps them until Invalidate: the line as a path
		/// and, as the region, the 7-pixel band a pen of that width would stroke. The band is
		/// built here rather than by GraphicsPath.Widen, which libgdiplus (Mono) does not do.
		/// </summary>
		protected virtual void CreateObjects()
		{
			if (areaPath != null)
				return;

			areaPath = new GraphicsPath();
			areaPen = new Pen(Color.Black, 7);
			areaPath.AddLine(_startPoint, _endPoint);

			// Half the pen width across the line, on either side of it; a line of zero length has
			// no band
			double length = Math.Sqrt(Math.Pow(_endPoint.X - _startPoint.X, 2) +
				Math.Pow(_endPoint.Y - _startPoint.Y, 2));
			float nx = length > 0 ? (float)((_startPoint.Y - _endPoint.Y) * 3.5 / length) : 0;
			float ny = length > 0 ? (float)((_endPoint.X - _startPoint.X) * 3.5 / length) : 0;
			GraphicsPath band = new GraphicsPath();
			band.AddPolygon(new PointF[] {
				new PointF(_startPoint.X + nx, _startPoint.Y + ny),
				new PointF(_endPoint.X + nx, _endPoint.Y + ny),
				new PointF(_endPoint.X - nx, _endPoint.Y - ny),
				new PointF(_startPoint.X - nx, _startPoint.Y - ny) });
			areaRegion = new Region(band);
			band.Dispose();
		}

		/// <summary>
		/// Disposes and nulls the cached path, pen and region so that CreateObjects rebuilds them
		/// on the next hit test.
		/// </summary>
		protected void Invalidate()
		{
			if (areaPath != null)
			{
				areaPath.Dispose();
				areaPath = null;
			}
			if (areaPen != null)
			{
				areaPen.Dispose();
				areaPen = null;
			}
			if (areaRegion != null)
			{
				areaRegion.Dispose();
				areaRegion = null;
			}
		}

		internal override void Draw(Canvas canvas, Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			Pen pen = new Pen(penColor, penWidth);
			g.DrawLine(pen, _startPoint, _endPoint);
			pen.Dispose();
		}

		internal override void Move(int xOffset, int yOffset)
		{
			_startPoint.Offset(xOffset, yOffset);
			_endPoint.Offset(xOffset, yOffset);

			Invalidate();
		}

		internal override void SetBounds(int x1, int y1, int x2, int y2)
		{
			_startPoint = new Point(x1, y1);
			_endPoint = new Point(x2, y2);

			Invalidate();
		}

		/// <summary>
		/// Handle 1 returns the start point; every other number returns the end point.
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
		/// Normalised box of the two points, ignoring the pen width.
		/// </summary>
		internal override Rectangle GetBounds()
		{
			return GraphRectangle.GetResidentialRectangle(_startPoint, _endPoint);
		}

		/// <summary>
		/// The repaint area is the whole canvas rather than the line's box.
		/// </summary>
		internal override Rectangle GetDrawingArea(Canvas canvas)
		{
			return canvas.Bounds;
		}

		/// <summary>
		/// Handles are tested first, and only while selected; otherwise 0 for a hit on the widened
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

		/// <summary>
		/// A hit on the region or within half the pen width of the path; the second test finds a
		/// subclass's path where GraphicsPath.Widen left it unwidened (Mono).
		/// </summary>
		internal override bool IsHitByPoint(Point point)
		{
			CreateObjects();
			return areaRegion.IsVisible(point) || areaPath.IsOutlineVisible(point, areaPen);
		}

		internal override bool IsFullyInRectangle(Rectangle rectangle)
		{
			// True when any part of the rectangle overlaps the widened line.
			CreateObjects();
			return areaRegion.IsVisible(rectangle);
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
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Start, orderNumber), _startPoint);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.End, orderNumber), _endPoint);
			SaveBaseObjectsToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info,
			int orderNumber)
		{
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
