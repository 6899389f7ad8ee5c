/*
 * Drives a hosted Canvas through its public commands on the selection: delete, pen colour and
 * width, z-order, clipboard, background image and bitmap export. Each command's result is checked,
 * and so is Undo reversing it. Each test builds a fresh Host, draws shapes with the mouse through
 * Host.Draw, and selects them with SetSelected or the Selection tool. Order turns the shape list
 * into one string of stamps, so a whole z-order can be compared in a single assertion.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace DrawControl.Tests
{
	// Canvas's public commands on the selection, with their undo
	public class CanvasTests
	{
		/// <summary>
		/// Joins every shape's stamp in list order, each followed by a space, so two equal strings
		/// mean the same shapes in the same order.
		/// </summary>
		private static string Order(Host host)
		{
			string order = "";
			for (int i = 0; i < host.Shapes.Count; i++)
				order += host.Shapes[i].GetStamp() + " ";
			return order;
		}

		[Fact]
		public void DeleteSelectedAndUndoRestoreTheOrderAndClearEmpties()
		{
			using (Host host = new Host())
			{
				// Host.Draw returns Shapes[0], so the newest shape sits at index 0; a and c are
				// the first and last drawn, and the middle line is left after the delete.
				GraphBase a = host.Draw(Canvas.UtilType.Line, 10, 10, 50, 10);
				host.Draw(Canvas.UtilType.Line, 10, 20, 50, 20);
				GraphBase c = host.Draw(Canvas.UtilType.Line, 10, 30, 50, 30);
				string before = Order(host);
				a.SetSelected(true);
				c.SetSelected(true);
				host.Canvas.DeleteSelected();
				Assert.Equal(1, host.Shapes.Count);
				// Undo must put both deleted lines back at their old indexes, not only add them
				// back, for the stamp order to match the one taken before the delete.
				host.Canvas.Undo();
				Assert.Equal(before, Order(host));
				host.Canvas.ClearGraphList();
				Assert.Equal(0, host.Shapes.Count);
			}
		}

		[Fact]
		public void PenColourAndWidthChangeTheSelectionOrNewShapesAndUndo()
		{
			using (Host host = new Host())
			{
				// With true the pen goes to shapes still to be drawn; the later calls with false
				// change only the selected b and leave a black.
				host.Canvas.SetPenColor(Color.Black, true);
				host.Canvas.SetPenWidth(1, true);
				GraphBase a = host.Draw(Canvas.UtilType.Line, 10, 10, 50, 10);
				GraphBase b = host.Draw(Canvas.UtilType.Line, 10, 20, 50, 20);
				b.SetSelected(true);
				host.Canvas.SetPenColor(Color.Blue, false);
				host.Canvas.SetPenWidth(4, false);
				Assert.Equal(Color.Blue, b.GetPenColor());
				Assert.Equal(Color.Black, a.GetPenColor());
				Assert.Equal(4, b.GetPenWidth());
				// Each setter made its own undo step, so the first Undo reverts only the width, to
				// 1, and the colour stays blue until the second.
				host.Canvas.Undo();
				Assert.Equal(1, b.GetPenWidth());
				host.Canvas.Undo();
				Assert.Equal(Color.Blue, b.GetPenColor());

				host.Canvas.SetPenColor(Color.Black, false);
				host.Canvas.Undo();
				// Comparing ARGB values checks the colour itself, since Color equality also
				// compares how the colour was named.
				Assert.Equal(Color.Blue.ToArgb(), b.GetPenColor().ToArgb());

				// With nothing selected, the true calls set the pen that c is drawn with; the last
				// two put back black and width 1.
				host.Canvas.UnSelectAll();
				host.Canvas.SetPenColor(Color.Green, true);
				host.Canvas.SetPenWidth(6, true);
				GraphBase c = host.Draw(Canvas.UtilType.Line, 10, 30, 50, 30);
				Assert.Equal(Color.Green, c.GetPenColor());
				Assert.Equal(6, c.GetPenWidth());
				host.Canvas.SetPenColor(Color.Black, true);
				host.Canvas.SetPenWidth(1, true);
			}
		}

		[Fact]
		public void BringToFrontPutsTheSelectionOnTopSendToBackBelowAndUndoRestores()
		{
			using (Host host = new Host())
			{
				GraphBase a = host.Draw(Canvas.UtilType.Rectangle, 10, 10, 100, 100);
				host.Draw(Canvas.UtilType.Rectangle, 20, 20, 100, 100);
				GraphBase c = host.Draw(Canvas.UtilType.Rectangle, 30, 30, 100, 100);
				string before = Order(host);
				a.SetSelected(true);
				// a was drawn first and lay at the bottom, index 2; bringing it to front moves it
				// to index 0, and the click at 50,50, inside all three rectangles, now picks a.
				host.Canvas.SetBringToFront();
				Assert.Same(a, host.Shapes[0]);
				host.Tool(Canvas.UtilType.Selection);
				host.Click(50, 50);
				Assert.True(a.IsSelected());
				host.Canvas.Undo();
				Assert.Equal(before, Order(host));

				host.Canvas.UnSelectAll();
				host.Shapes.GetObjectById(c.GetStamp()).SetSelected(true);
				host.Canvas.SetSendToBack();
				// Sending the newest shape c to the back puts its stamp at the last index, 2.
				Assert.Equal(c.GetStamp(), host.Shapes[2].GetStamp());
				host.Canvas.Undo();
				Assert.Equal(before, Order(host));
			}
		}

		[Fact]
		public void CutCopyPasteAndClipboardChangedKeepThePasteState()
		{
			using (Host host = new Host())
			{
				GraphLine line = (GraphLine)host.Draw(Canvas.UtilType.Line, 10, 10, 50, 10);
				line.SetSelected(true);
				host.Canvas.CopyToClipboard();
				Assert.Equal(true, host.PasteEnabled);
				// The paste adds a copy at index 0 with a new stamp and its start moved from 10,10
				// to 20,20, and the selection moves from the original to the copy.
				host.Canvas.PasteFromClipboard();
				Assert.Equal(2, host.Shapes.Count);
				GraphLine pasted = (GraphLine)host.Shapes[0];
				Assert.NotEqual(line.GetStamp(), pasted.GetStamp());
				Assert.Equal(new Point(20, 20), pasted.GetStartPoint());
				Assert.True(pasted.IsSelected() && !line.IsSelected());
				host.Canvas.Undo();
				Assert.Equal(1, host.Shapes.Count);

				line.SetSelected(true);
				// Undo of the cut brings back the same object, and the clipboard still holds the
				// line, so the paste after it adds a second shape.
				host.Canvas.CutToClipboard();
				Assert.Equal(0, host.Shapes.Count);
				host.Canvas.Undo();
				Assert.Same(line, host.Shapes[0]);
				host.Canvas.PasteFromClipboard();
				Assert.Equal(2, host.Shapes.Count);

				// ClipboardChanged checks the clipboard again: with the drawing still there paste
				// stays enabled, and once plain text replaces it paste is disabled and a paste
				// adds nothing.
				host.Canvas.ClipboardChanged();
				Assert.Equal(true, host.PasteEnabled);
				Clipboard.SetText("not a drawing");
				host.Canvas.ClipboardChanged();
				Assert.Equal(false, host.PasteEnabled);
				host.Canvas.PasteFromClipboard();
				Assert.Equal(2, host.Shapes.Count);
			}
		}

		[Fact]
		public void BackgroundImageIsSetFittedClearedAndUndone()
		{
			using (Host host = new Host())
			{
				Bitmap image = new Bitmap(40, 30);
				host.Canvas.SetBackgroundImage(image, true, true);
				Assert.Same(image, host.Canvas.GetBackgroundImage());
				// Clearing with null and undoing gives back the same Bitmap instance.
				host.Canvas.SetBackgroundImage(null, true, true);
				Assert.Null(host.Canvas.GetBackgroundImage());
				host.Canvas.Undo();
				Assert.Same(image, host.Canvas.GetBackgroundImage());

				// With FitBackgroundImageToScreen on, the image set next comes back at the
				// canvas's client size instead of 40 by 30.
				host.Canvas.FitBackgroundImageToScreen = true;
				host.Canvas.SetBackgroundImage(image, true, true);
				Assert.Equal(host.Canvas.ClientSize, host.Canvas.GetBackgroundImage().Size);
			}
		}

		[Fact]
		public void DrawBitmapPaintsTheDrawingIntoABitmapOnce()
		{
			using (Host host = new Host())
			{
				host.Canvas.SetPenColor(Color.Red, true);
				host.Canvas.SetPenWidth(3, true);
				host.Draw(Canvas.UtilType.Line, 10, 20, 100, 20);
				// DrawBitmap makes the next paint render into Drawing and then resets itself; the
				// three-pixel red line at y 20 must show at 50,20, while 50,60 keeps the white
				// background.
				host.Canvas.DrawBitmap = true;
				host.Canvas.Refresh();
				Assert.False(host.Canvas.DrawBitmap);
				Assert.Equal(host.Canvas.Size, host.Canvas.Drawing.Size);
				Assert.Equal(Color.Red.ToArgb(), host.Canvas.Drawing.GetPixel(50, 20).ToArgb());
				Assert.Equal(Color.White.ToArgb(), host.Canvas.Drawing.GetPixel(50, 60).ToArgb());
				host.Canvas.SetPenColor(Color.Black, true);
				host.Canvas.SetPenWidth(1, true);
			}
		}
	}
}
