/*
 * The Text tool. A click on a text shape edits it; a click elsewhere inserts a new text there,
 * added and undoable, and edits that. Editing puts the shape's text box on the canvas over it,
 * with its text and font, and focuses it. The edit ends at the next click or when the box loses
 * focus or leaves the canvas (switching tools clears the canvas's controls): if the text changed, the shape takes it, the change is made undoable and sent on.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DrawControl
{
	internal class UtilText : Util
	{
		// Text being edited, null when none, with its canvas and its text before the edit
		private GraphText editedText;
		private Canvas editCanvas;
		private string oldText;

		internal override void OnMouseDown(Canvas canvas, MouseEventArgs e)
		{
			EndEdit();

			GraphText text = null;
			for (int i = 0; i < canvas.GraphList.Count && text == null; i++)
			{
				if (canvas.GraphList[i] is GraphText && canvas.GraphList[i].IsHitByPoint(e.Location))
					text = (GraphText)canvas.GraphList[i];
			}

			canvas.GraphList.UnselectAll(canvas);
			if (text == null)
			{
				text = new GraphText(e.X, e.Y);
				canvas.GraphList.Insert(text);
				SetAdded(canvas, text);
			}
			BeginEdit(canvas, text);
		}

		internal override void OnMouseMove(Canvas canvas, MouseEventArgs e)
		{
		}

		internal override void OnMouseUp(Canvas canvas, MouseEventArgs e)
		{
		}

		internal override void SetCursor(Canvas canvas)
		{
			canvas.Cursor = Cursors.IBeam;
		}

		private void BeginEdit(Canvas canvas, GraphText text)
		{
			editedText = text;
			editCanvas = canvas;
			oldText = text.GetText();

			TextBox box = text.GetTextBox();
			box.Multiline = true;
			box.Font = text.GetFont();
			box.ForeColor = text.GetPenColor();
			box.Text = oldText;
			box.Location = text.GetBounds().Location;
			FitBox(box, null);
			box.TextChanged += new EventHandler(FitBox);
			box.LostFocus += new EventHandler(TextBox_LostFocus);
			canvas.Controls.Add(box);
			box.ParentChanged += new EventHandler(TextBox_LostFocus);
			box.Focus();
			box.SelectionStart = box.Text.Length;
			canvas.Refresh();
		}

		/// <summary>
		/// Grow the box with what is typed
		/// </summary>
		private void FitBox(object sender, EventArgs e)
		{
			TextBox box = editedText.GetTextBox();
			Size size = TextRenderer.MeasureText(box.Text + "W", box.Font);
			box.Size = new Size(Math.Max(size.Width + 10, 100), size.Height + 10);
		}

		private void TextBox_LostFocus(object sender, EventArgs e)
		{
			EndEdit();
		}

		private void EndEdit()
		{
			if (editedText == null)
				return;
			GraphText text = editedText;
			TextBox box = text.GetTextBox();
			box.TextChanged -= new EventHandler(FitBox);
			box.LostFocus -= new EventHandler(TextBox_LostFocus);
			box.ParentChanged -= new EventHandler(TextBox_LostFocus);
			editedText = null;
			editCanvas.Controls.Remove(box);

			if (box.Text != oldText)
			{
				text.FitToText(editCanvas);
				editCanvas.setUndoMembersNull();
				ArrayList undo = new ArrayList();
				undo.Add(text.GetStamp());
				undo.Add(oldText);
				editCanvas.SetUndoText(undo);
				editCanvas.SetUndoStatus(true);
				editCanvas.SendTextMessage(text.GetStamp(), text.GetText());
			}
			editCanvas.Refresh();
		}
	}
}
