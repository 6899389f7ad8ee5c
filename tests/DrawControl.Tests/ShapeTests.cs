/*
 * Round-trips each kind of drawn shape through BinaryFormatter with Host.Copy. Type, stamp,
 * bounds, pen colour and width must survive, and so must each kind's own data. Shapes are kept
 * newest first, so index 0 is the text, 1 the free-hand curve and 2 the arrow.
 */
using System.Drawing;
using DrawControl;
using Xunit;

namespace DrawControl.Tests
{
	public class ShapeTests
	{
		[Fact]
		public void LineArrowFreeHandAndTextSurviveSerialization()
		{
			using (Host host = new Host())
			{
				host.Canvas.SetPenColor(Color.Blue, true);
				host.Canvas.SetPenWidth(2, true);
				host.Draw(Canvas.UtilType.Line, 10, 20, 30, 40);
				host.Draw(Canvas.UtilType.Arrow, 50, 60, 70, 80);
				host.Tool(Canvas.UtilType.FreeHand);
				host.Drag(5, 5, 40, 60, 90, 20);
				host.Tool(Canvas.UtilType.Text);
				// The click opens the text's box; switching tools then ends the edit, so the shape
				// holds "Saved".
				host.Click(100, 100);
				((GraphText)host.Shapes[0]).GetTextBox().Text = "Saved";
				host.Canvas.SetFontStyle(FontStyle.Regular, true);
				host.Tool(Canvas.UtilType.Selection);

				for (int i = 0; i < host.Shapes.Count; i++)
				{
					GraphBase shape = host.Shapes[i];
					GraphBase copy = Host.Copy(shape);
					Assert.Equal(shape.GetType(), copy.GetType());
					Assert.Equal(shape.GetStamp(), copy.GetStamp());
					Assert.Equal(shape.GetBounds(), copy.GetBounds());
					Assert.Equal(Color.Blue.ToArgb(), copy.GetPenColor().ToArgb());
					Assert.Equal(2, copy.GetPenWidth());
				}
				Assert.Equal("Saved", ((GraphText)Host.Copy(host.Shapes[0])).GetText());
				Assert.Equal(new Point(70, 80), ((GraphArrow)Host.Copy(host.Shapes[2])).GetEndPoint());
				Assert.Equal(new Point(90, 20), ((GraphFreeHand)Host.Copy(host.Shapes[1])).GetEndPoint());
				host.Canvas.SetPenColor(Color.Black, true);
				host.Canvas.SetPenWidth(1, true);
			}
		}
	}
}
