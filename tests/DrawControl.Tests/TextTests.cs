/*
 * Tests the Text tool on a hosted canvas. A click opens an edit box on the canvas, and the edit
 * ends on another click, on loss of focus or on a tool change, when the shape takes the typed
 * text. Write wraps one whole edit. The tests then check painting, moving, undo, the font setters
 * and what a connected peer receives.
 */
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace DrawControl.Tests
{
	// The Text tool and the text shape
	public class TextTests
	{
		// Click with the Text tool, type, and click elsewhere; returns the text written
		private static GraphText Write(Host host, int x, int y, string text)
		{
			host.Tool(Canvas.UtilType.Text);
			host.Click(x, y);
			GraphText shape = (GraphText)host.Shapes[0];
			// While the edit is open, the shape's box must be a child of the canvas.
			Assert.Contains(shape.GetTextBox(), host.Canvas.Controls.Cast<Control>());
			shape.GetTextBox().Text = text;
			// This click, 200 pixels lower on empty canvas, ends the edit but also inserts and
			// opens a new empty text, which is why the shape was read from index 0 before it.
			host.Click(x, y + 200);
			return shape;
		}

		[Fact]
		public void ClickTypeAndClickElsewhereLeavesTheTextPainted()
		{
			using (Host host = new Host(Canvas.OwnerType.Whiteboard, true))
			{
				host.Canvas.SetPenColor(Color.Black, true);
				GraphText text = Write(host, 20, 20, "Hello");
				Assert.Equal("Hello", text.GetText());
				// The text keeps the click point as its top-left corner and grows wider than 20 to
				// fit "Hello"; the connected host raised a Text command with the new text at item
				// 2.
				Assert.Equal(new Point(20, 20), text.GetBounds().Location);
				Assert.True(text.GetBounds().Width > 20);
				Assert.Contains(host.Changed, c => (Canvas.CommandType)c[0] == Canvas.CommandType.Text && (string)c[2] == "Hello");

				host.Canvas.DrawBitmap = true;
				host.Canvas.Refresh();
				Rectangle area = text.GetBounds();
				bool painted = false;
				// Any pixel darker than half brightness inside the bounds shows the black text was
				// painted into Drawing.
				for (int x = area.Left; x < area.Right; x++)
					for (int y = area.Top; y < area.Bottom; y++)
						painted |= host.Canvas.Drawing.GetPixel(x, y).GetBrightness() < 0.5;
				Assert.True(painted);

				host.Tool(Canvas.UtilType.Selection);
				// The drag starts 5 pixels inside the text and moves 100 to the right, so the
				// location goes from 20,20 to 120,20.
				host.Drag(area.X + 5, area.Y + 5, area.X + 105, area.Y + 5);
				Assert.Equal(new Point(120, 20), text.GetBounds().Location);
			}
		}

		[Fact]
		public void EditingATextEndsWhenTheBoxLosesFocusOrTheToolChangesAndUndoRestoresTheOldText()
		{
			using (Host host = new Host())
			{
				GraphText text = Write(host, 20, 20, "Hello");
				int count = host.Shapes.Count;
				// Clicking inside an existing text edits it instead of adding a shape, and its box
				// shows the current text.
				host.Click(25, 25);
				Assert.Equal(count, host.Shapes.Count);
				Assert.Equal("Hello", text.GetTextBox().Text);
				text.GetTextBox().Text = "Hello world";
				// Focusing the canvas takes focus from the box, whose LostFocus ends the edit once
				// Pump has let the focus messages run.
				host.Canvas.Focus();
				host.Pump();
				Assert.Equal("Hello world", text.GetText());
				host.Canvas.Undo();
				Assert.Equal("Hello", text.GetText());

				host.Click(25, 25);
				text.GetTextBox().Text = "Bye";
				// Switching tools clears the canvas's controls, which ends the edit and stores
				// "Bye" with no further click.
				host.Tool(Canvas.UtilType.Selection);
				Assert.Equal("Bye", text.GetText());
				// A click gives the canvas back the keyboard focus for its keys
				host.Click(300, 250);
				Assert.True(host.Canvas.ContainsFocus);
			}
		}

		[Fact]
		public void FontOfSelectedTextsAndOfNewOnesChangesAndUndoes()
		{
			using (Host host = new Host())
			{
				GraphText text = Write(host, 20, 20, "Hello");
				int width = text.GetBounds().Width;
				host.Canvas.SelectAll();
				host.Canvas.SetFontSize(30, false);
				Assert.Equal(30f, text.GetFontSize());
				Assert.True(text.GetBounds().Width > width);
				host.Canvas.Undo();
				// Undo restores size 12 and also the earlier width, so the shape's bounds follow
				// its font.
				Assert.Equal(12f, text.GetFontSize());
				Assert.Equal(width, text.GetBounds().Width);

				host.Canvas.SelectAll();
				host.Canvas.SetFontFamily(FontFamily.GenericMonospace, false);
				Assert.Equal(FontFamily.GenericMonospace.Name, text.GetFontFamily());
				host.Canvas.Undo();
				Assert.Equal(FontFamily.GenericSansSerif.Name, text.GetFontFamily());

				host.Canvas.SelectAll();
				// With true the style applies to new texts, and the assertion shows the selected
				// text takes it as well.
				host.Canvas.SetFontStyle(FontStyle.Italic, true);
				Assert.Equal(FontStyle.Italic, text.GetFontStyle());
				host.Canvas.Undo();
				// ParseFontStyle's names are hidden (README): undo restores Regular
				Assert.Equal(FontStyle.Regular, text.GetFontStyle());

				host.Canvas.UnSelectAll();
				// With nothing selected, size 20 and the earlier italic go only to the next text,
				// and the first text keeps 12.
				host.Canvas.SetFontSize(20, true);
				GraphText next = Write(host, 20, 100, "Next");
				Assert.Equal(20f, next.GetFontSize());
				Assert.Equal(FontStyle.Italic, next.GetFontStyle());
				Assert.Equal(12f, text.GetFontSize());
				host.Canvas.SetFontSize(12, true);
				host.Canvas.SetFontStyle(FontStyle.Regular, true);
			}
		}

		[Fact]
		public void ReceivedTextShapeAndTextCommandShowTheirText()
		{
			using (Host sender = new Host(Canvas.OwnerType.Whiteboard, true))
			using (Host peer = new Host())
			{
				GraphText text = Write(sender, 20, 20, "Hello");
				// A serialized copy of the whole text shape arrives with its text, stamp and
				// bounds.
				peer.Canvas.Received(Host.Copy<GraphBase>(text));
				GraphText received = (GraphText)peer.Shapes[0];
				Assert.Equal("Hello", received.GetText());
				Assert.Equal(text.GetStamp(), received.GetStamp());
				Assert.Equal(text.GetBounds(), received.GetBounds());

				sender.Changed.Clear();
				sender.Click(25, 25);
				text.GetTextBox().Text = "Bye";
				sender.Click(25, 300);
				// Editing the sent text raises a Text command, and replaying a copy of it on the
				// peer changes the received shape in place.
				peer.Canvas.Received(Host.Copy(sender.Changed.Find(c => (Canvas.CommandType)c[0] == Canvas.CommandType.Text)));
				Assert.Equal("Bye", received.GetText());
			}
		}
	}
}
