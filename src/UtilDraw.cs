/*
 * The tools that draw a shape by dragging: a press unselects all and inserts a new shape at the
 * point in the latest pen colour and width, a drag moves its end, and the release normalizes it
 * and hands it to the canvas as added and undoable. Each tool names its shape and the handle the
 * drag moves; the freehand tool adds a point to its curve instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrawControl
{
	internal abstract class UtilDraw : Util
	{
		// Shape being drawn, null when none
		protected GraphBase graph;
		// Handle the drag moves
		private int dragHandle;

		protected UtilDraw(int dragHandle)
		{
			this.dragHandle = dragHandle;
		}

		/// <summary>
		/// New shape at a point
		/// </summary>
		protected abstract GraphBase CreateGraph(int x, int y);

		protected virtual void Drag(Point point)
		{
			graph.SetHandle(point, dragHandle);
		}

		internal override void OnMouseDown(Canvas canvas, MouseEventArgs e)
		{
			canvas.GraphList.UnselectAll(canvas);
			graph = CreateGraph(e.X, e.Y);
			canvas.GraphList.Insert(graph);
			canvas.Refresh();
		}

		internal override void OnMouseMove(Canvas canvas, MouseEventArgs e)
		{
			if (graph == null || e.Button != MouseButtons.Left)
				return;
			Drag(e.Location);
			canvas.Refresh();
		}

		internal override void OnMouseUp(Canvas canvas, MouseEventArgs e)
		{
			if (graph == null)
				return;
			graph.Transform();
			SetAdded(canvas, graph);
			graph = null;
			canvas.Refresh();
		}

		internal override void SetCursor(Canvas canvas)
		{
			canvas.Cursor = Cursors.Cross;
		}
	}

	internal class UtilLine : UtilDraw
	{
		public UtilLine() : base(2)
		{
		}

		protected override GraphBase CreateGraph(int x, int y)
		{
			return new GraphLine(x, y, x, y);
		}
	}

	internal class UtilArrow : UtilDraw
	{
		public UtilArrow() : base(2)
		{
		}

		protected override GraphBase CreateGraph(int x, int y)
		{
			return new GraphArrow(x, y, x, y);
		}
	}

	internal class UtilRectangle : UtilDraw
	{
		public UtilRectangle() : base((int)GraphHandles.bottomRight)
		{
		}

		protected override GraphBase CreateGraph(int x, int y)
		{
			return new GraphRectangle(x, y, 0, 0);
		}
	}

	internal class UtilEllipse : UtilDraw
	{
		public UtilEllipse() : base((int)GraphHandles.bottomRight)
		{
		}

		protected override GraphBase CreateGraph(int x, int y)
		{
			return new GraphEllipse(x, y, 0, 0);
		}
	}

	internal class UtilFreeHand : UtilDraw
	{
		public UtilFreeHand() : base(2)
		{
		}

		protected override GraphBase CreateGraph(int x, int y)
		{
			return new GraphFreeHand(x, y, x, y);
		}

		protected override void Drag(Point point)
		{
			((GraphFreeHand)graph).AddNewPointToCurve(point);
		}
	}
}
