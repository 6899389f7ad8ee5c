/*
 * Base of the canvas's tools. Canvas hands every left-button down and up, every move with the left
 * or no button, and double clicks to the active tool, and asks it for its cursor when it becomes
 * active. A tool changes the shapes itself and tells the canvas what it did through the canvas's
 * setters, so that the canvas raises its events and Undo can restore. The helpers here are shared
 * by the tools: handing on an added shape with its undo record, and the band dragged over the
 * canvas.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrawControl
{
	internal abstract class Util
	{
		// Point where the band was started
		private Point bandStart;

		internal abstract void OnMouseDown(Canvas canvas, MouseEventArgs e);

		internal abstract void OnMouseMove(Canvas canvas, MouseEventArgs e);

		internal abstract void OnMouseUp(Canvas canvas, MouseEventArgs e);

		internal virtual void OnDoubleClick(Canvas canvas, EventArgs e)
		{
		}

		internal abstract void SetCursor(Canvas canvas);

		/// <summary>
		/// Tell the canvas about a new shape and make its adding undoable
		/// </summary>
		protected static void SetAdded(Canvas canvas, GraphBase graph)
		{
			canvas.SetAddedGraph(graph);
			canvas.setUndoMembersNull();
			canvas.SetUndoAddedGraph(graph);
			canvas.SetUndoStatus(true);
		}

		protected void StartBand(Canvas canvas, Point point)
		{
			bandStart = point;
			canvas.SetFocusRectangle(new Rectangle(point, Size.Empty));
			canvas.SetFocusRectangleVisible(true);
		}

		protected void StretchBand(Canvas canvas, Point point)
		{
			canvas.SetFocusRectangle(GraphRectangle.GetResidentialRectangle(bandStart, point));
		}

		/// <summary>
		/// Hide the band and return the area it covers
		/// </summary>
		protected Rectangle EndBand(Canvas canvas)
		{
			canvas.SetFocusRectangleVisible(false);
			return canvas.GetFocusRectangle();
		}
	}
}
