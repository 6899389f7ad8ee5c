/*
 * Tests how OwnerType changes a Canvas. A Whiteboard paints inside a rounded clip region and grows
 * its panel's scroll size. A MarkerTool paints with no region, and a WhiteboardService keeps its
 * shapes but produces no Drawing. The menu type sent through ShowContextMenu on a right click and
 * the shortcut keys handled by OnKeyDown are checked too.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace DrawControl.Tests
{
	// The three kinds of host, the right-click menu and the keys a host passes on
	public class HostTests
	{
		[Fact]
		public void WhiteboardPaintsRoundedAndItsScrollSizeFollowsTheShapes()
		{
			using (Host host = new Host())
			{
				// The rectangle reaches 600,500, past the 400 by 300 form, so the panel's
				// AutoScrollMinSize must grow to cover it once Pump has let queued messages run.
				host.Draw(Canvas.UtilType.Rectangle, 10, 10, 600, 500);
				host.Pump();
				Assert.True(host.Panel.AutoScrollMinSize.Width >= 600);
				Assert.True(host.Panel.AutoScrollMinSize.Height >= 500);
				host.Canvas.Refresh();
				Assert.NotNull(host.Canvas.Region);
				// The bottom-left corner pixel lies outside the region, so the corners are cut.
				Assert.False(host.Canvas.Region.IsVisible(new Point(0, host.Canvas.Height - 1)));
			}
		}

		[Fact]
		public void MarkerToolPaintsWithoutRoundingAndServiceKeepsShapesButPaintsNothing()
		{
			using (Host marker = new Host(Canvas.OwnerType.MarkerTool))
			using (Host service = new Host(Canvas.OwnerType.WhiteboardService))
			{
				foreach (Host host in new[] { marker, service })
				{
					host.Draw(Canvas.UtilType.Line, 10, 10, 100, 10);
					host.Canvas.DrawBitmap = true;
					host.Canvas.Refresh();
				}
				Assert.Null(marker.Canvas.Region);
				Assert.NotNull(marker.Canvas.Drawing);
				Assert.Equal(1, service.Shapes.Count);
				Assert.Null(service.Canvas.Drawing);
			}
		}

		[Fact]
		public void RightClickInWhiteboardAsksForTheMenuOfWhatIsUnderIt()
		{
			using (Host host = new Host())
			{
				host.Canvas.SetPointerImage(new Bitmap(32, 32), true);
				host.Draw(Canvas.UtilType.Rectangle, 10, 10, 60, 60);
				host.Tool(Canvas.UtilType.Pointer);
				host.Click(116, 116);
				host.Canvas.SetPictureImage(new Bitmap(50, 50), 200, 10);
				host.Tool(Canvas.UtilType.Text);
				host.Click(10, 200);
				((GraphText)host.Shapes[0]).GetTextBox().Text = "Text";
				host.Tool(Canvas.UtilType.Selection);

				// Each row holds x, y and the expected menu type: 300,250 is empty, 30,30 is in
				// the rectangle, 110,110 in the pointer drawn from 100,100 to 132,132, 220,30 in
				// the picture and 15,205 in the text.
				int[,] expected = { { 300, 250, 0 }, { 30, 30, 4 }, { 110, 110, 2 }, { 220, 30, 1 }, { 15, 205, 3 } };
				for (int i = 0; i < expected.GetLength(0); i++)
				{
					host.Canvas.Mouse("down", expected[i, 0], expected[i, 1], MouseButtons.Right);
					Assert.Equal(expected[i, 2], host.MenuType);
					Assert.True(host.Canvas.IsRightMouseDown);
				}
			}
			using (Host host = new Host(Canvas.OwnerType.MarkerTool))
			{
				// A MarkerTool raises no menu, so MenuType keeps its initial -1.
				host.Canvas.Mouse("down", 30, 30, MouseButtons.Right);
				Assert.Equal(-1, host.MenuType);
			}
		}

		[Fact]
		public void OnKeyDownPassesTheHostsKeysToTheCanvas()
		{
			using (Host host = new Host())
			{
				host.Draw(Canvas.UtilType.Line, 10, 10, 100, 10);
				host.Draw(Canvas.UtilType.Line, 10, 20, 100, 20);
				host.Key(Keys.Control | Keys.A);
				Assert.Equal(2, host.Shapes.SelectionCount());
				host.Key(Keys.Delete);
				Assert.Equal(0, host.Shapes.Count);
				host.Key(Keys.Control | Keys.Z);
				Assert.Equal(2, host.Shapes.Count);
				host.Key(Keys.Control | Keys.A);
				host.Key(Keys.Control | Keys.X);
				Assert.Equal(0, host.Shapes.Count);
				// Ctrl+V after the cut restores two shapes; Ctrl+C on them, still selected, and
				// another Ctrl+V adds two more, for four.
				host.Key(Keys.Control | Keys.V);
				Assert.Equal(2, host.Shapes.Count);
				host.Key(Keys.Control | Keys.C);
				host.Key(Keys.Control | Keys.V);
				Assert.Equal(4, host.Shapes.Count);
			}
			using (Host host = new Host(Canvas.OwnerType.MarkerTool))
			{
				host.Draw(Canvas.UtilType.Line, 10, 10, 100, 10);
				// In a MarkerTool, Ctrl+Z leaves the drawn line in place.
				host.Key(Keys.Control | Keys.Z);
				Assert.Equal(1, host.Shapes.Count);
			}
		}
	}
}
