// A short whiteboard that hosts the DrawControl Canvas: a form, a scrolling panel as the canvas's
// parent, a menu for the tools and the commands, and a context menu on right click.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DrawControl;

namespace Example
{
	public class Whiteboard : Form
	{
		/// <summary>
		/// The one canvas the form hosts. The constructor puts it in a scrolling panel, and every
		/// menu handler below works on it.
		/// </summary>
		private Canvas canvas = new Canvas();
		/// <summary>
		/// These two items are kept as fields so that the canvas's UndoEnabled and PasteEnabled
		/// events can switch them, and the context menu copies pasteItem's state.
		/// </summary>
		private ToolStripMenuItem undoItem, pasteItem;

		public Whiteboard()
		{
			Text = "DrawControl example";
			ClientSize = new Size(800, 600);
			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			// AutoScroll lets the panel scroll when the canvas is larger than the visible client
			// area.
			panel.AutoScroll = true;
			Controls.Add(panel);
			panel.Controls.Add(canvas);
			canvas.Initialize();
			canvas.Type = Canvas.OwnerType.Whiteboard;
			// Both handlers read undoItem and pasteItem only when the events fire, so the fields
			// need to be assigned by then; the menu code further down assigns them.
			canvas.UndoEnabled += delegate(bool enabled) { undoItem.Enabled = enabled; };
			canvas.PasteEnabled += delegate(bool enabled) { pasteItem.Enabled = enabled; };
			canvas.GraphAdded += delegate(GraphBase graph) { Console.WriteLine("added " + graph); };
			canvas.GraphChanged += delegate(System.Collections.ArrayList change) { Console.WriteLine("changed " + change[0]); };
			canvas.ShowContextMenu += ShowMenu;

			// The pointer marker: a red ring
			Bitmap marker = new Bitmap(32, 32);
			// A 4-pixel pen around the 26-pixel circle at offset 3 keeps the ring inside the 32x32
			// bitmap, centred on pixel 16.
			using (Graphics g = Graphics.FromImage(marker))
			using (Pen pen = new Pen(Color.Red, 4))
				g.DrawEllipse(pen, 3, 3, 26, 26);
			canvas.SetPointerImage(marker, true);

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem tools = new ToolStripMenuItem("Tools");
			foreach (Canvas.UtilType tool in Enum.GetValues(typeof(Canvas.UtilType)))
			{
				// The loop value is copied into t so that each menu delegate captures its own
				// tool.
				Canvas.UtilType t = tool;
				// NumberOfDrawUtils is left out of the Tools menu.
				if (t != Canvas.UtilType.NumberOfDrawUtils)
					tools.DropDownItems.Add(t.ToString(), null, delegate { canvas.SetActiveUtil(t); });
			}
			ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
			undoItem = Item(edit, "Undo", delegate { canvas.Undo(); });
			Item(edit, "Cut", delegate { canvas.CutToClipboard(); });
			Item(edit, "Copy", delegate { canvas.CopyToClipboard(); });
			// The menu Paste clears IsRightMouseDown before pasting, while the context menu's
			// Paste here clears it after pasting.
			pasteItem = Item(edit, "Paste", delegate { canvas.IsRightMouseDown = false; canvas.PasteFromClipboard(); });
			// Delete and Select all change the selection and then call Refresh so the canvas
			// repaints.
			Item(edit, "Delete", delegate { canvas.DeleteSelected(); canvas.Refresh(); });
			Item(edit, "Select all", delegate { canvas.SelectAll(); canvas.Refresh(); });
			Item(edit, "Bring to front", delegate { canvas.SetBringToFront(); });
			Item(edit, "Send to back", delegate { canvas.SetSendToBack(); });
			ToolStripMenuItem format = new ToolStripMenuItem("Format");
			Item(format, "Colour...", PickColour);
			foreach (int width in new int[] { 1, 3, 6, 10 })
			{
				// As with the tools, w gives each delegate its own width: 1, 3, 6 or 10.
				int w = width;
				Item(format, "Width " + w, delegate { canvas.SetPenWidth(w, true); });
			}
			Item(format, "Font...", PickFont);
			ToolStripMenuItem image = new ToolStripMenuItem("Image");
			// OpenImage returns null on Cancel, and then nothing is set.
			Item(image, "Background image...", delegate { Image img = OpenImage(); if (img != null) canvas.SetBackgroundImage(img, true, true); });
			Item(image, "Clear background", delegate { canvas.SetBackgroundImage(null, true, true); });
			Item(image, "Insert picture...", delegate { Image img = OpenImage(); if (img != null) canvas.SetPictureImage(img, 10, 10); });
			Item(image, "Save as bitmap...", SaveBitmap);
			menu.Items.AddRange(new ToolStripItem[] { tools, edit, format, image });
			Controls.Add(menu);
			MainMenuStrip = menu;
			// Both items start disabled until the canvas reports that undo or paste has become
			// possible.
			undoItem.Enabled = false;
			pasteItem.Enabled = false;
		}

		/// <summary>
		/// Item returns the item it adds so the caller can keep it, as undoItem and pasteItem do.
		/// </summary>
		private static ToolStripMenuItem Item(ToolStripMenuItem parent, string text, EventHandler click)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
			parent.DropDownItems.Add(item);
			return item;
		}

		private void PickColour(object sender, EventArgs e)
		{
			ColorDialog dialog = new ColorDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
				canvas.SetPenColor(dialog.Color, true);
		}

		private void PickFont(object sender, EventArgs e)
		{
			FontDialog dialog = new FontDialog();
			if (dialog.ShowDialog() != DialogResult.OK)
				return;
			// The family, size and style from the one dialog are passed through three separate
			// setters, each with true.
			canvas.SetFontFamily(dialog.Font.FontFamily, true);
			canvas.SetFontSize(dialog.Font.Size, true);
			canvas.SetFontStyle(dialog.Font.Style, true);
		}

		private static Image OpenImage()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
			return dialog.ShowDialog() == DialogResult.OK ? Image.FromFile(dialog.FileName) : null;
		}

		private void SaveBitmap(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "PNG|*.png";
			if (dialog.ShowDialog() != DialogResult.OK)
				return;
			// The canvas is repainted with DrawBitmap set before canvas.Drawing is written as a
			// PNG to the chosen file.
			canvas.DrawBitmap = true;
			canvas.Refresh();
			canvas.Drawing.Save(dialog.FileName, ImageFormat.Png);
		}

		// Menu type 0: nothing under the point; 1: mixed or pictures; 2: pointers; 3: texts; 4: shapes
		private void ShowMenu(int menuType, Point point)
		{
			// A new menu is built on every right click, according to the menu type.
			ContextMenuStrip menu = new ContextMenuStrip();
			// Type 0, nothing under the point, gets only Paste here.
			if (menuType != 0)
			{
				menu.Items.Add("Colour...", null, PickColour);
				menu.Items.Add("Cut", null, delegate { canvas.CutToClipboard(); });
				menu.Items.Add("Copy", null, delegate { canvas.CopyToClipboard(); });
				menu.Items.Add("Delete", null, delegate { canvas.DeleteSelected(); canvas.Refresh(); });
			}
			// Font is offered only for texts, type 3.
			if (menuType == 3)
				menu.Items.Add("Font...", null, PickFont);
			// Paste here is enabled exactly when the Edit menu's Paste is enabled.
			menu.Items.Add("Paste here", null, delegate { canvas.PasteFromClipboard(); canvas.IsRightMouseDown = false; }).Enabled = pasteItem.Enabled;
			// The point is in canvas coordinates, so the menu opens relative to the canvas.
			menu.Show(canvas, point);
		}

		/// <summary>
		/// Windows Forms dialogs and the clipboard need the single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new Whiteboard());
		}
	}
}
