/*
 * The Picture tool: a drag shows a band, and on release the part of the canvas's background image
 * under the band becomes a picture shape in the same place, selected, added and undoable. With no
 * background image under the band nothing is added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrawControl
{
	internal class UtilPicture : Util
	{
		private bool dragging;

		internal override void OnMouseDown(Canvas canvas, MouseEventArgs e)
		{
			canvas.GraphList.UnselectAll(canvas);
			StartBand(canvas, e.Location);
			dragging = true;
			canvas.Refresh();
		}

		internal override void OnMouseMove(Canvas canvas, MouseEventArgs e)
		{
			if (!dragging || e.Button != MouseButtons.Left)
				return;
			StretchBand(canvas, e.Location);
			canvas.Refresh();
		}

		internal override void OnMouseUp(Canvas canvas, MouseEventArgs e)
		{
			if (!dragging)
				return;
			dragging = false;
			Rectangle band = EndBand(canvas);
			Image background = canvas.GetBackgroundImage();
			if (background != null)
			{
				// The background is painted from the canvas's origin at its pixel size
				Rectangle area = Rectangle.Intersect(band,
					new Rectangle(0, 0, background.Width, background.Height));
				if (area.Width > 0 && area.Height > 0)
				{
					Bitmap bitmap = new Bitmap(area.Width, area.Height);
					Graphics g = Graphics.FromImage(bitmap);
					g.DrawImage(background, new Rectangle(0, 0, area.Width, area.Height),
						area, GraphicsUnit.Pixel);
					g.Dispose();

					GraphPicture picture = new GraphPicture(bitmap, area.X, area.Y,
						area.Width, area.Height);
					canvas.GraphList.Insert(picture);
					picture.SetSelected(true);
					SetAdded(canvas, picture);
				}
			}
			canvas.Refresh();
		}

		internal override void SetCursor(Canvas canvas)
		{
			canvas.Cursor = Cursors.Cross;
		}
	}
}
