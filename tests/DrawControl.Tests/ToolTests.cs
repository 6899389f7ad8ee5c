/*
 * Drives each drawing tool and the Selection tool with mouse events through Host and checks the
 * shapes they leave. Bounds, pen, hit testing, moving, resizing, band selection, picture cutting,
 * pointer placement and cursors are covered. Most assertions compare exact coordinates that follow
 * from the drags.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace DrawControl.Tests
{
	// The drawing tools and the Selection tool, driven through the canvas's mouse events
	public class ToolTests
	{
		[Fact]
		public void DragDrawsEachShapeFromPressToReleaseInTheLatestPenAndUndoRemovesIt()
		{
			using (Host host = new Host())
			{
				host.Canvas.SetPenColor(Color.Red, true);
				host.Canvas.SetPenWidth(3, true);
				Canvas.UtilType[] tools = { Canvas.UtilType.Line, Canvas.UtilType.Arrow,
					Canvas.UtilType.Rectangle, Canvas.UtilType.Ellipse };
				foreach (Canvas.UtilType tool in tools)
				{
					// The drag runs from bottom-right to top-left, yet the bounds come out as
					// 20,30 with width 100 and height 60; 70,60 is their centre and must hit every
					// kind.
					GraphBase shape = host.Draw(tool, 120, 90, 20, 30);
					Assert.Equal(new Rectangle(20, 30, 100, 60), shape.GetBounds());
					Assert.Equal(Color.Red, shape.GetPenColor());
					Assert.Equal(3, shape.GetPenWidth());
					Assert.True(shape.IsHitByPoint(new Point(70, 60)));
					Assert.Equal(true, host.UndoEnabled);
					host.Canvas.Undo();
					Assert.Equal(0, host.Shapes.Count);
				}
				// A line keeps its drag direction: start 1,2 and end 3,4.
				Assert.IsType<GraphLine>(host.Draw(Canvas.UtilType.Line, 1, 2, 3, 4));
				Assert.Equal(new Point(1, 2), ((GraphLine)host.Shapes[0]).GetStartPoint());
				Assert.Equal(new Point(3, 4), ((GraphLine)host.Shapes[0]).GetEndPoint());
			}
		}

		[Fact]
		public void FreeHandDrawsACurveThroughThePointsAndIsHitAlongItsLength()
		{
			using (Host host = new Host())
			{
				host.Tool(Canvas.UtilType.FreeHand);
				host.Drag(10, 10, 100, 100, 200, 10);
				GraphFreeHand curve = (GraphFreeHand)host.Shapes[0];
				Assert.Equal(new Point(200, 10), curve.GetPen()[curve.GetPen().Count - 1]);
				Assert.Equal(new Point(10, 10), curve.GetStartPoint());
				Assert.Equal(new Point(200, 10), curve.GetEndPoint());
				// 55,56 lies next to the first leg, from 10,10 to 100,100, and 150,57 next to the
				// second, up to 200,10, while 100,200 is far from both.
				Assert.True(curve.IsHitByPoint(new Point(55, 56)));
				Assert.True(curve.IsHitByPoint(new Point(150, 57)));
				Assert.False(curve.IsHitByPoint(new Point(100, 200)));

				host.Tool(Canvas.UtilType.Selection);
				// Pressing on the curve at 55,55 and releasing at 65,75 moves it by 10,20, so its
				// start goes from 10,10 to 20,30.
				host.Drag(55, 55, 65, 75);
				Assert.Equal(new Point(20, 30), curve.GetStartPoint());
				host.Canvas.Undo();
				Assert.Equal(new Point(10, 10), curve.GetStartPoint());
				host.Tool(Canvas.UtilType.FreeHand);

				// A click with no move still makes a curve of two points, which is hit one pixel
				// away.
				host.Click(300, 200);
				Assert.Equal(2, ((GraphFreeHand)host.Shapes[0]).GetPen().Count);
				Assert.True(host.Shapes[0].IsHitByPoint(new Point(301, 201)));
			}
		}

		[Fact]
		public void LineIsPickedMovedAndStretchedByEitherEnd()
		{
			using (Host host = new Host())
			{
				GraphLine line = (GraphLine)host.Draw(Canvas.UtilType.Line, 50, 50, 150, 100);
				host.Tool(Canvas.UtilType.Selection);
				// Pressing the midpoint 100,75 selects the line and moves it by 10,20, to start
				// 60,70 and end 160,120; the next drags grab each end and pull it to 0,0 and
				// 200,200.
				host.Drag(100, 75, 110, 95);
				Assert.True(line.IsSelected());
				Assert.Equal(new Point(60, 70), line.GetStartPoint());
				host.Drag(60, 70, 0, 0);
				host.Drag(160, 120, 200, 200);
				Assert.Equal(new Point(0, 0), line.GetStartPoint());
				Assert.Equal(new Point(200, 200), line.GetEndPoint());
				// On the diagonal from 0,0 to 200,200, 100,102 is two pixels off and hits, while
				// 100,110 is ten off and misses.
				Assert.True(line.IsHitByPoint(new Point(100, 102)));
				Assert.False(line.IsHitByPoint(new Point(100, 110)));
			}
		}

		[Fact]
		public void PointerClickPlacesTheMarkerCentredAndSetPointerImageChangesSelectedOnes()
		{
			using (Host host = new Host())
			{
				Bitmap first = new Bitmap(32, 32), second = new Bitmap(32, 32);
				host.Canvas.SetPointerImage(first, true);
				host.Tool(Canvas.UtilType.Pointer);
				host.Click(100, 80);
				GraphPointer pointer = (GraphPointer)host.Shapes[0];
				// The 32 by 32 image is centred on the click: 100 - 16 = 84 and 80 - 16 = 64.
				Assert.Equal(new Rectangle(84, 64, 32, 32), pointer.GetBounds());
				Assert.Same(first, pointer.GetImage());

				host.Canvas.SelectAll();
				host.Canvas.SetPointerImage(second, false);
				Assert.Same(second, pointer.GetImage());
				host.Canvas.Undo();
				Assert.Same(first, pointer.GetImage());
			}
		}

		[Fact]
		public void SelectionPicksTheTopmostShapeMovesAndResizesAndUndoRestores()
		{
			using (Host host = new Host(Canvas.OwnerType.Whiteboard, true))
			{
				GraphBase lower = host.Draw(Canvas.UtilType.Rectangle, 10, 10, 110, 110);
				GraphBase upper = host.Draw(Canvas.UtilType.Rectangle, 50, 50, 150, 150);
				host.Tool(Canvas.UtilType.Selection);

				// 80,80 lies in both rectangles, and the later one, at index 0, is picked.
				host.Click(80, 80);
				Assert.True(upper.IsSelected());
				Assert.False(lower.IsSelected());

				host.Changed.Clear();
				host.Drag(80, 80, 90, 100);
				Assert.Equal(new Rectangle(60, 70, 100, 100), upper.GetBounds());
				Assert.Equal(Canvas.CommandType.Move, host.Changed[0][0]);
				host.Canvas.Undo();
				Assert.Equal(new Rectangle(50, 50, 100, 100), upper.GetBounds());

				host.Click(80, 80);
				host.Changed.Clear();
				// 150,150 is the bottom-right corner; pulling it to 30,200 passes the left edge at
				// 50, so the rectangle flips to x 30, width 20, height 150.
				host.Drag(150, 150, 30, 200);
				Assert.Equal(new Rectangle(30, 50, 20, 150), upper.GetBounds());
				Assert.Equal(Canvas.CommandType.Resize, host.Changed[0][0]);
				host.Canvas.Undo();
				Assert.Equal(new Rectangle(50, 50, 100, 100), upper.GetBounds());
			}
		}

		[Fact]
		public void BandOnEmptyCanvasSelectsWhatItTouchesAndMovesThemTogether()
		{
			using (Host host = new Host())
			{
				GraphBase a = host.Draw(Canvas.UtilType.Rectangle, 10, 10, 50, 50);
				GraphBase b = host.Draw(Canvas.UtilType.Line, 100, 10, 140, 50);
				GraphBase c = host.Draw(Canvas.UtilType.Ellipse, 300, 200, 350, 250);
				host.Tool(Canvas.UtilType.Selection);
				// The band from 200,100 to 40,30 overlaps the rectangle's corner and part of the
				// line but not the ellipse; dragging one selected shape then moves both by 5,10.
				host.Drag(200, 100, 40, 30);
				Assert.True(a.IsSelected() && b.IsSelected());
				Assert.False(c.IsSelected());
				host.Drag(20, 20, 25, 30);
				Assert.Equal(new Point(15, 20), a.GetBounds().Location);
				Assert.Equal(new Point(105, 20), b.GetBounds().Location);
			}
		}

		[Fact]
		public void PictureToolCutsTheBackgroundUnderTheBand()
		{
			using (Host host = new Host())
			{
				host.Tool(Canvas.UtilType.Picture);
				// With no background image, the band adds no shape.
				host.Drag(10, 10, 50, 50);
				Assert.Equal(0, host.Shapes.Count);

				Bitmap background = new Bitmap(200, 100);
				background.SetPixel(30, 20, Color.Blue);
				host.Canvas.SetBackgroundImage(background, false, false);
				// The reversed drag gives a 40 by 30 picture at 20,10 that covers the blue pixel
				// at 30,20; with the background cleared, Drawing still shows blue there from the
				// picture.
				host.Drag(60, 40, 20, 10);
				GraphPicture picture = (GraphPicture)host.Shapes[0];
				Assert.Equal(new Rectangle(20, 10, 40, 30), picture.GetBounds());
				Assert.True(picture.IsSelected());
				host.Canvas.DrawBitmap = true;
				host.Canvas.SetBackgroundImage(null, false, false);
				Assert.Equal(Color.Blue.ToArgb(), host.Canvas.Drawing.GetPixel(30, 20).ToArgb());
			}
		}

		[Fact]
		public void EachToolSetsItsCursor()
		{
			using (Host host = new Host())
			{
				// Selecting a tool sets its cursor at once, before any mouse event.
				host.Tool(Canvas.UtilType.Text);
				Assert.Equal(Cursors.IBeam, host.Canvas.Cursor);
				host.Tool(Canvas.UtilType.Line);
				Assert.Equal(Cursors.Cross, host.Canvas.Cursor);
				host.Tool(Canvas.UtilType.Pointer);
				Assert.Equal(Cursors.Hand, host.Canvas.Cursor);
				host.Tool(Canvas.UtilType.Selection);
				Assert.Equal(Cursors.Default, host.Canvas.Cursor);
			}
		}
	}
}
