/*
 * The Selection tool. A press on a handle of a selected shape starts a resize; a press on a shape
 * selects the topmost one there (Control adds it to the selection, else a shape not yet selected
 * replaces it) and starts moving every selected shape; a press on nothing unselects all and starts
 * a band. Copies taken at the press are what Undo restores. On release a resize or a move that
 * changed something is handed to the canvas and made undoable, and a band selects what it
 * touches.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DrawControl
{
	internal class UtilSelect : Util
	{
		private enum Mode
		{
			None,
			Resize,
			Move,
			Band
		}

		private Mode mode = Mode.None;
		// Shape being resized and its handle
		private GraphBase resizedGraph;
		private int handle;
		private Point lastPoint;
		private bool changed;
		// Copies of the shapes as they were at the press
		private GraphBase undoResizedGraph;
		private ArrayList undoMovedGraphs;

		internal override void OnMouseDown(Canvas canvas, MouseEventArgs e)
		{
			GraphList list = canvas.GraphList;
			changed = false;
			lastPoint = e.Location;

			for (int i = 0; i < list.Count; i++)
			{
				int number = list[i].IsSelected() ? list[i].GetHandleNumberForPoint(e.Location) : -1;
				if (number > 0)
				{
					mode = Mode.Resize;
					resizedGraph = list[i];
					handle = number;
					undoResizedGraph = resizedGraph.Clone();
					return;
				}
			}

			// Index 0 is painted last, so it is the topmost
			GraphBase hit = null;
			for (int i = 0; i < list.Count && hit == null; i++)
			{
				if (list[i].IsHitByPoint(e.Location))
					hit = list[i];
			}

			if (hit == null)
			{
				list.UnselectAll(canvas);
				mode = Mode.Band;
				StartBand(canvas, e.Location);
			}
			else
			{
				if (!hit.IsSelected() && (Control.ModifierKeys & Keys.Control) == 0)
					list.UnselectAll(canvas);
				hit.SetSelected(true);
				mode = Mode.Move;
				undoMovedGraphs = new ArrayList();
				for (int i = 0; i < list.SelectionCount(); i++)
					undoMovedGraphs.Add(list.GetSelectedObject(i).Clone());
			}
			canvas.Refresh();
		}

		internal override void OnMouseMove(Canvas canvas, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;

			switch (mode)
			{
				case Mode.Resize:
					resizedGraph.SetHandle(e.Location, handle);
					changed = true;
					break;
				case Mode.Move:
					int dx = e.X - lastPoint.X;
					int dy = e.Y - lastPoint.Y;
					for (int i = 0; i < canvas.GraphList.SelectionCount(); i++)
						canvas.GraphList.GetSelectedObject(i).Move(dx, dy);
					changed = changed || dx != 0 || dy != 0;
					break;
				case Mode.Band:
					StretchBand(canvas, e.Location);
					break;
			}
			lastPoint = e.Location;
			canvas.Refresh();
		}

		internal override void OnMouseUp(Canvas canvas, MouseEventArgs e)
		{
			GraphList list = canvas.GraphList;
			if (mode == Mode.Resize && changed)
			{
				resizedGraph.Transform();
				canvas.SetResizedGraph(resizedGraph);
				canvas.setUndoMembersNull();
				canvas.SetUndoResizedGraph(undoResizedGraph);
				canvas.SetUndoStatus(true);
			}
			else if (mode == Mode.Move && changed)
			{
				ArrayList moved = new ArrayList();
				for (int i = 0; i < list.SelectionCount(); i++)
					moved.Add(list.GetSelectedObject(i));
				canvas.SetMovedGraphs(moved);
				canvas.setUndoMembersNull();
				canvas.SetUndoMovedGraphs(undoMovedGraphs);
				canvas.SetUndoStatus(true);
			}
			else if (mode == Mode.Band)
			{
				list.SelectInRectangle(canvas, EndBand(canvas));
			}
			mode = Mode.None;
			canvas.Refresh();
		}

		internal override void SetCursor(Canvas canvas)
		{
			canvas.Cursor = Cursors.Default;
		}
	}
}
