/*
 * The Pointer tool: a click places a 32x32 marker, showing the image the canvas last set as
 * current, centred on the point, and hands it to the canvas as added and undoable.
 */
using System;
using System.Windows.Forms;

namespace DrawControl
{
	internal class UtilPointer : Util
	{
		internal override void OnMouseDown(Canvas canvas, MouseEventArgs e)
		{
			canvas.GraphList.UnselectAll(canvas);
			GraphPointer pointer = new GraphPointer(e.X, e.Y, 32, 32);
			canvas.GraphList.Insert(pointer);
			SetAdded(canvas, pointer);
			canvas.Refresh();
		}

		internal override void OnMouseMove(Canvas canvas, MouseEventArgs e)
		{
		}

		internal override void OnMouseUp(Canvas canvas, MouseEventArgs e)
		{
		}

		internal override void SetCursor(Canvas canvas)
		{
			canvas.Cursor = Cursors.Hand;
		}
	}
}
