/*
 * Checks connected mode end to end. A connected Host records each shape raised by GraphAdded and
 * each command list raised by GraphChanged, and Sync replays them on a second canvas through
 * Received. Sync then asserts that both canvases hold the same shapes. Commands are ArrayLists
 * with a Canvas.CommandType at item 0 and, for the types read here, the affected stamps at item 1.
 * One sender is walked through every command type, with a sync after each step, so a mismatch
 * shows at the step that caused it.
 */
using System;
using System.Collections;
using System.Drawing;
using DrawControl;
using Xunit;

namespace DrawControl.Tests
{
	// Connected mode: what one canvas raises, another receives
	public class ConnectedTests
	{
		// Hands the sender's added shapes and changes, serialized, to the peer
		private static void Sync(Host sender, Host peer)
		{
			// Rectangle-based shapes but text keep their type under a hidden key and cannot be
			// deserialized (README), so those go as plain copies
			foreach (GraphBase added in sender.Added)
				peer.Canvas.Received(added is GraphRectangle && !(added is GraphText) ? added.Clone() : Host.Copy(added));
			// Changes are sent after the added shapes, so the peer already has every stamp they
			// name; clearing both lists keeps the next Sync from sending them again.
			foreach (ArrayList change in sender.Changed)
				peer.Canvas.Received(Host.Copy(change));
			sender.Added.Clear();
			sender.Changed.Clear();
			Assert.Equal(State(sender), State(peer));
		}

		// Order, place, colour and width of every shape
		private static string State(Host host)
		{
			// One line per shape, in list order, so both the order and each shape's stamp, bounds,
			// colour and width must match.
			string state = "";
			for (int i = 0; i < host.Shapes.Count; i++)
				state += host.Shapes[i].GetStamp() + " " + host.Shapes[i].GetBounds() + " " +
					host.Shapes[i].GetPenColor().ToArgb() + " " + host.Shapes[i].GetPenWidth() + "\n";
			return state;
		}

		private static ArrayList Last(Host host, Canvas.CommandType type)
		{
			// FindLast searches from the end, so this is the newest command of that type, or null
			// when none was raised.
			return host.Changed.FindLast(c => (Canvas.CommandType)c[0] == type);
		}

		[Fact]
		public void GraphAddedAndGraphChangedCarryEachChange()
		{
			using (Host host = new Host(Canvas.OwnerType.Whiteboard, true))
			{
				GraphBase line = host.Draw(Canvas.UtilType.Line, 10, 10, 50, 10);
				// Drawing raises exactly one GraphAdded, which carries the very shape now in the
				// list.
				Assert.Same(line, Assert.Single(host.Added));
				line.SetSelected(true);
				host.Canvas.SetPenColor(Color.Red, false);
				ArrayList color = Last(host, Canvas.CommandType.GraphColor);
				// For GraphColor, item 1 is the list of changed stamps and item 2 the new colour.
				Assert.Equal(line.GetStamp(), ((ArrayList)color[1])[0]);
				Assert.Equal(Color.Red, color[2]);
				host.Canvas.DeleteSelected();
				Assert.Equal(line.GetStamp(), ((ArrayList)Last(host, Canvas.CommandType.Delete)[1])[0]);
				// An empty list still raises a Delete command, with an empty stamp list; SendAll
				// passes the canvas's own GraphList object.
				host.Canvas.SendDeleteMessage(new ArrayList());
				Assert.Empty((ArrayList)Last(host, Canvas.CommandType.Delete)[1]);
				host.Canvas.SendAll();
				Assert.Same(host.Shapes, Last(host, Canvas.CommandType.All)[1]);

				// With Connected false, neither drawing nor changing the selection raises
				// GraphChanged.
				host.Canvas.Connected = false;
				host.Changed.Clear();
				host.Draw(Canvas.UtilType.Line, 10, 10, 50, 10);
				host.Canvas.SelectAll();
				host.Canvas.SetPenWidth(3, false);
				Assert.Empty(host.Changed);
			}
		}

		[Fact]
		public void ReceivedAppliesEveryCommandTypeOfTheSender()
		{
			using (Host sender = new Host(Canvas.OwnerType.Whiteboard, true))
			using (Host peer = new Host(Canvas.OwnerType.MarkerTool))
			{
				GraphLine a = (GraphLine)sender.Draw(Canvas.UtilType.Line, 10, 10, 100, 10);
				sender.Draw(Canvas.UtilType.Line, 10, 50, 100, 50);
				Sync(sender, peer);

				sender.Tool(Canvas.UtilType.Selection);
				sender.Canvas.SelectAll();
				sender.Canvas.SetPenColor(Color.Red, false);
				sender.Canvas.SetPenWidth(5, false);
				Sync(sender, peer);

				// The first drag grabs line a's middle and moves both selected lines by 10,20,
				// which puts line b's end at 110,70; the second drag grabs that end and raises
				// Resize.
				sender.Drag(50, 10, 60, 30);
				sender.Drag(110, 70, 150, 80);
				Assert.NotNull(Last(sender, Canvas.CommandType.Move));
				Assert.NotNull(Last(sender, Canvas.CommandType.Resize));
				Sync(sender, peer);

				sender.Canvas.UnSelectAll();
				a.SetSelected(true);
				sender.Canvas.SetBringToFront();
				Sync(sender, peer);
				// Undoing bring-to-front raises ChangeIndex and undoing the delete raises
				// AddWithIndex, and after each Sync the peer's order must match.
				sender.Canvas.Undo();
				Assert.NotNull(Last(sender, Canvas.CommandType.ChangeIndex));
				Sync(sender, peer);
				sender.Shapes.GetObjectById(a.GetStamp()).SetSelected(true);
				sender.Canvas.SetSendToBack();
				Sync(sender, peer);
				sender.Canvas.DeleteSelected();
				Sync(sender, peer);
				sender.Canvas.Undo();
				Assert.NotNull(Last(sender, Canvas.CommandType.AddWithIndex));
				Sync(sender, peer);

				// The peer's background takes the sender's 20 by 10 image and is cleared again
				// when null is sent.
				sender.Canvas.SetBackgroundImage(new Bitmap(20, 10), true, true);
				Sync(sender, peer);
				Assert.Equal(new Size(20, 10), peer.Canvas.GetBackgroundImage().Size);
				sender.Canvas.SetBackgroundImage(null, true, true);
				Sync(sender, peer);
				Assert.Null(peer.Canvas.GetBackgroundImage());

				sender.Tool(Canvas.UtilType.Text);
				// The click inserts a text at index 0 and opens its box; switching tools clears
				// the canvas's controls, which ends the edit and gives the shape "Hi" before the
				// font setters act.
				sender.Click(200, 200);
				((GraphText)sender.Shapes[0]).GetTextBox().Text = "Hi";
				sender.Tool(Canvas.UtilType.Selection);
				sender.Canvas.SelectAll();
				sender.Canvas.SetFontFamily(FontFamily.GenericMonospace, false);
				sender.Canvas.SetFontSize(20, false);
				sender.Canvas.SetFontStyle(FontStyle.Bold, false);
				Sync(sender, peer);
				GraphText text = (GraphText)peer.Shapes[0];
				Assert.Equal("Hi", text.GetText());
				Assert.Equal(FontFamily.GenericMonospace.Name, text.GetFontFamily());
				Assert.Equal(20f, text.GetFontSize());
				Assert.Equal(FontStyle.Bold, text.GetFontStyle());

				sender.Canvas.SetPointerImage(new Bitmap(32, 32), true);
				sender.Tool(Canvas.UtilType.Pointer);
				sender.Click(300, 100);
				Sync(sender, peer);
				sender.Canvas.SelectAll();
				sender.Canvas.SetPointerImage(new Bitmap(16, 16), false);
				Sync(sender, peer);
				Assert.Equal(16, ((GraphPointer)peer.Shapes[0]).GetImage().Width);

				// A Select command built by hand, with the stamp as a string, selects exactly that
				// shape on the peer.
				ArrayList select = new ArrayList();
				select.Add(Canvas.CommandType.Select);
				select.Add(new ArrayList(new object[] { a.GetStamp().ToString() }));
				peer.Canvas.Received(select);
				Assert.Equal(1, peer.Shapes.SelectionCount());
				Assert.Equal(a.GetStamp(), peer.Shapes.GetSelectedObject(0).GetStamp());

				peer.Canvas.ClearGraphList();
				sender.Canvas.ClearGraphList();
				sender.Draw(Canvas.UtilType.Line, 1, 2, 3, 4);
				sender.Added.Clear();
				// SendAll sends the sender's whole list of one line, and after Received the peer
				// matches it and reports ReceivedStatus.
				sender.Canvas.SendAll();
				Sync(sender, peer);
				Assert.True(peer.Canvas.ReceivedStatus);
			}
		}
	}
}
