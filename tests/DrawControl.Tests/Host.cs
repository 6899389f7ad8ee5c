// Hosts a Canvas as a whiteboard program does: a form, a scrolling panel as its parent,
// Initialize(), and handlers for the five events, which it records. Mouse input goes through the
// control's own OnMouseDown/OnMouseMove/OnMouseUp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrawControl.Tests
{
	public class TestCanvas : Canvas
	{
		public void Mouse(string what, int x, int y, MouseButtons button = MouseButtons.Left)
		{
			MouseEventArgs e = new MouseEventArgs(button, 1, x, y, 0);
			if (what == "down") OnMouseDown(e);
			else if (what == "move") OnMouseMove(e);
			else OnMouseUp(e);
		}
	}

	public class Host : IDisposable
	{
		public Form Form = new Form();
		public Panel Panel = new Panel();
		public TestCanvas Canvas = new TestCanvas();
		public List<GraphBase> Added = new List<GraphBase>();
		public List<ArrayList> Changed = new List<ArrayList>();
		public bool? UndoEnabled, PasteEnabled;
		public int MenuType = -1;

		public Host(Canvas.OwnerType type = DrawControl.Canvas.OwnerType.Whiteboard, bool connected = false)
		{
			Form.ClientSize = new Size(400, 300);
			Panel.Dock = DockStyle.Fill;
			Panel.AutoScroll = true;
			Form.Controls.Add(Panel);
			Panel.Controls.Add(Canvas);
			Canvas.Initialize();
			Canvas.Type = type;
			Canvas.Connected = connected;
			Canvas.GraphAdded += g => Added.Add(g);
			Canvas.GraphChanged += c => Changed.Add(c);
			Canvas.UndoEnabled += b => UndoEnabled = b;
			Canvas.PasteEnabled += b => PasteEnabled = b;
			Canvas.ShowContextMenu += (t, p) => MenuType = t;
			Form.Show();
			Pump();
		}

		public GraphList Shapes { get { return Canvas.GraphList; } }

		public void Pump()
		{
			for (int i = 0; i < 5; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		public void Tool(Canvas.UtilType tool)
		{
			Canvas.SetActiveUtil(tool);
		}

		// Press at the first point, move through the others, release at the last
		public void Drag(params int[] xy)
		{
			Canvas.Mouse("down", xy[0], xy[1]);
			for (int i = 2; i < xy.Length; i += 2)
				Canvas.Mouse("move", xy[i], xy[i + 1]);
			Canvas.Mouse("up", xy[xy.Length - 2], xy[xy.Length - 1]);
		}

		public void Click(int x, int y)
		{
			Drag(x, y);
		}

		// Draw a rectangle with the mouse and return it
		public GraphBase Draw(Canvas.UtilType tool, int x1, int y1, int x2, int y2)
		{
			Tool(tool);
			Drag(x1, y1, x2, y2);
			return Shapes[0];
		}

		// What a connected peer receives: a copy made by serialization
		public static T Copy<T>(T value)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			formatter.Serialize(stream, value);
			stream.Position = 0;
			return (T)formatter.Deserialize(stream);
		}

		public void Key(Keys keys)
		{
			Canvas.OnKeyDown(Canvas, new KeyEventArgs(keys));
		}

		public void Dispose()
		{
			Pump();
			Form.Dispose();
		}
	}
}
