/*
 * Hosts a drawing surface that keeps a GraphList of shapes, sends mouse, double-click and key
 * input to one of several Util tools chosen by activeUtil, and paints the background image, the
 * shapes and a focus rectangle. Local edits (add, move, resize, delete, style and z-order changes)
 * become ArrayList commands whose first element is a CommandType, raised through GraphChanged or
 * GraphAdded while connected; Received applies the same command shapes when they arrive.
 * Single-step undo keeps one pending record in the undo* fields, which setUndoMembersNull clears
 * together. Initialize must run before any input or paint, because it creates graphList and the
 * utils array that every handler indexes. On the Whiteboard owner type, the outer extent of all
 * shapes is tracked to size the parent's scroll area.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DrawControl
{
	public class Canvas : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Saved on left mouse down and restored on left mouse up, so the cursor is clipped to
		/// ownerBounds only for the length of one drag.
		/// </summary>
		private System.Drawing.Rectangle previousCursorClip;

		/// <summary>
		/// Started by setReset; its body only posts the real work back to the UI thread.
		/// </summary>
		private System.Threading.Thread resetThread;
		
		/// <summary>
		/// When true, the next Whiteboard or MarkerTool paint also renders a snapshot into a new
		/// Bitmap and clears this flag, so each request produces exactly one snapshot.
		/// </summary>
		private bool drawBitmap;
		private System.Drawing.Bitmap drawing;
		/// <summary>
		/// Null until Initialize runs, and replaced as a whole when an All command is received.
		/// </summary>
		private GraphList graphList;
		private UtilType activeUtil;
		/// <summary>
		/// One tool per UtilType below NumberOfDrawUtils, indexed by the enum's integer value, so
		/// enum order and array slots must stay in step.
		/// </summary>
		private Util [] utils;
		/// <summary>
		/// Set by the tools through the internal setters during a drag, then read, broadcast and
		/// nulled by Canvas_MouseUp so nothing is sent twice.
		/// </summary>
		private GraphBase addedGraph;
		private GraphBase resizedGraph;
		private System.Collections.ArrayList movedGraphs;
		private System.Collections.ArrayList indexChangedGraphs;
		private bool receivedStatus;
		/// <summary>
		/// Mirrors the value last passed to SetUndoStatus; Ctrl+Z runs Undo only while this is
		/// true.
		/// </summary>
		private bool undoStatus;
		/// <summary>
		/// Undo looks at the undo* fields in a fixed order and acts only on the first one that is
		/// non-null, so at most one is meant to be set at a time.
		/// </summary>
		private GraphBase undoAddedGraph;
		/// <summary>
		/// Stamps of the graphs inserted by the last paste; undo deletes them.
		/// </summary>
		private System.Collections.ArrayList undoPastedStamps;
		private GraphBase undoResizedGraph;
		private System.Collections.ArrayList undoMovedGraphs;
		private System.Collections.ArrayList undoDeletedGraphs;
		/// <summary>
		/// The list-valued style records hold two parallel lists: index 0 the stamps, index 1 the
		/// old values at the same positions.
		/// </summary>
		private System.Collections.ArrayList undoColors;
		private System.Collections.ArrayList undoWidths;
		private System.Collections.ArrayList undoFontFamilies;
		private System.Collections.ArrayList undoFontSizes;
		private System.Collections.ArrayList undoFontStyles;
		private System.Collections.ArrayList undoText;
		/// <summary>
		/// Index 0 is Change when a background existed before the edit, otherwise Clear; index 1 is
		/// that previous image, which may be null.
		/// </summary>
		private System.Collections.ArrayList undoBackground;
		private System.Collections.ArrayList undoPointerImages;
		/// <summary>
		/// Each entry is itself a list of [stamp, index] that gives a graph's earlier position in
		/// graphList.
		/// </summary>
		private System.Collections.ArrayList undoSendToBack;
		private System.Collections.ArrayList undoBringToFront;
		private System.Drawing.Rectangle focusRectangle;
		/// <summary>
		/// Set by a Whiteboard right click; while rightMouseDown is true, a paste moves the pasted
		/// group's top-left corner to this point.
		/// </summary>
		private System.Drawing.Point rightClickPoint = new Point(0,0);
		private bool showFocusRectangle;
		private OwnerType ownerType;
		/// <summary>
		/// Rectangle given to Cursor.Clip while the left button is held.
		/// </summary>
		private System.Drawing.Rectangle ownerBounds;
		/// <summary>
		/// Gates every outgoing message: with this false, edits stay local and no GraphChanged or
		/// GraphAdded event is raised.
		/// </summary>
		private bool connected;
		private bool autoPaste;
		private bool fitBackgroundImage;
		/// <summary>
		/// Turned on by cut and copy, turned off when the clipboard no longer holds a graph list;
		/// paste does nothing while false.
		/// </summary>
		private bool pasteEnabled;
		private bool rightMouseDown;
		private System.Drawing.Image backgroundImage;
		/// <summary>
		/// Set true in Initialize; background changes are broadcast only while both this and
		/// connected are true.
		/// </summary>
		private bool sendBackground;
		/// <summary>
		/// Right and bottom edges of the shape extent, with the stamps of the graphs that set them;
		/// used for the parent's AutoScrollMinSize.
		/// </summary>
		private int maxRight;
		private int maxBottom;
		private System.Guid rightmostGraph;
		private System.Guid bottommostGraph;

		/// <summary>
		/// GraphAdded carries one new graph; GraphChanged carries a command ArrayList that starts
		/// with a CommandType.
		/// </summary>
		public event GraphAddedHandler GraphAdded;
		public event GraphChangedHandler GraphChanged;
		public event PasteEnabledHandler PasteEnabled;
		public event UndoEnabledHandler UndoEnabled;
		/// <summary>
		/// Raised on a Whiteboard right click with the menu code from GetContextMenuType and the
		/// click point.
		/// </summary>
		public event ContextMenuColorAndWidthHandler ShowContextMenu;

		[DllImport("User32.dll", EntryPoint = "ClipCursor", CharSet = CharSet.Auto)]
		private static extern bool ClipCursor(ref Rectangle rect);

		/// <summary>
		/// Only wires the input and paint handlers; Initialize must still be called to create the
		/// list and the tools.
		/// </summary>
		public Canvas()
		{
			Paint += new System.Windows.Forms.PaintEventHandler(this.Canvas_Paint);
			MouseDown += new System.Windows.Forms.MouseEventHandler(this.Canvas_MouseDown);
			MouseMove += new System.Windows.Forms.MouseEventHandler(this.Canvas_MouseMove);
			MouseUp += new System.Windows.Forms.MouseEventHandler(this.Canvas_MouseUp);
			DoubleClick += new System.EventHandler(this.Canvas_DoubleClick);
			KeyDown += new System.Windows.Forms.KeyEventHandler(this.Canvas_KeyDown);
			Resize += new System.EventHandler(this.Canvas_Resize);
		}

		public bool DrawBitmap
		{
			get
			{
				return drawBitmap;
			}
			set
			{
				drawBitmap = value;
			}
		}
		
		/// <summary>
		/// Snapshot bitmap that Canvas_Paint fills when DrawBitmap is set; it stays unchanged until
		/// the next request.
		/// </summary>
		public Bitmap Drawing
		{
			get
			{
				return drawing;
			}
			set
			{
				drawing = value;
			}
		}

		public Rectangle OwnerBounds
		{
			set
			{
				ownerBounds = value;
			}
		}

		public Canvas.OwnerType Type 
		{
			get
			{
				return ownerType;
			}
			set
			{
				ownerType = value;
			}
		}

		public bool Connected
		{
			get
			{
				return connected;
			}
			set
			{
				connected = value;
			}
		}

		public Canvas.UtilType ActiveUtil
		{
			get
			{
				return activeUtil;
			}
			set
			{
				activeUtil = value;
			}
		}

		public GraphList GraphList
		{
			get
			{
				return graphList;
			}
			set
			{
				graphList = value;
			}
		}

		internal System.Drawing.Image GetBackgroundImage()
		{
			return backgroundImage;
		}

		/// <summary>
		/// The setter is ignored unless the owner is a Whiteboard, so other owners never paste at a
		/// right-click point.
		/// </summary>
		public bool IsRightMouseDown
		{
			get
			{
				return rightMouseDown;
			}
			set
			{
				if(ownerType==OwnerType.Whiteboard) rightMouseDown = value;
			}
		}


		public bool IsAutoPaste
		{
			set
			{
				autoPaste = value;
			}
		}

		/// <summary>
		/// Read by SetBackgroundImage only, so a change affects the next image set, not the one
		/// already shown.
		/// </summary>
		public bool FitBackgroundImageToScreen
		{
			get
			{
				return fitBackgroundImage;
			}
			set
			{
				fitBackgroundImage = value;
			}
		}

		/// <summary>
		/// Set true whenever a change arrives through Received; nothing in this class sets it back
		/// to false.
		/// </summary>
		public bool ReceivedStatus
		{
			get
			{
				return receivedStatus;
			}
			set
			{
				receivedStatus = value;
			}
		}

		public bool UndoStatus
		{
			get
			{
				return undoStatus;
			}
			set
			{
				undoStatus = value;
			}
		}

		/// <summary>
		/// Tools hand back what a drag changed through these setters; Canvas_MouseUp reads the
		/// values once the tool's OnMouseUp has returned.
		/// </summary>
		internal void SetAddedGraph(GraphBase newValue)
		{
			addedGraph = newValue;
		}

		internal void SetResizedGraph(GraphBase newValue)
		{
			resizedGraph = newValue;
		}
	
		internal void SetMovedGraphs(System.Collections.ArrayList newValue)
		{
			movedGraphs = newValue;
		}

		internal void SetIndexChangedGraphs(System.Collections.ArrayList newValue)
		{
			indexChangedGraphs = newValue;
		}

		/// <summary>
		/// These setters replace one undo record without clearing the others; because Undo acts on
		/// the first non-null field in its order, an older field that comes earlier in that order
		/// would take precedence.
		/// </summary>
		internal void SetUndoAddedGraph(GraphBase newValue)
		{
			undoAddedGraph = newValue;
		}

		internal void SetUndoResizedGraph(GraphBase newValue)
		{
			undoResizedGraph = newValue;
		}

		internal void SetUndoMovedGraphs(System.Collections.ArrayList newValue)
		{
			undoMovedGraphs = newValue;
		}

		internal void SetUndoDeletedGraphs(System.Collections.ArrayList newValue)
		{
			undoDeletedGraphs = newValue;
		}

		internal void SetUndoColors(System.Collections.ArrayList newValue)
		{
			undoColors = newValue;
		}

		internal void SetUndoWidths(System.Collections.ArrayList newValue)
		{
			undoWidths = newValue;
		}

		internal void SetUndoFontFamilies(System.Collections.ArrayList newValue)
		{
			undoFontFamilies = newValue;
		}

		internal void SetUndoFontSizes(System.Collections.ArrayList newValue)
		{
			undoFontSizes = newValue;
		}

		internal void SetUndoFontStyles(System.Collections.ArrayList newValue)
		{
			undoFontStyles = newValue;
		}

		internal void SetUndoText(System.Collections.ArrayList newValue)
		{
			undoText = newValue;
		}

		internal void SetUndoPointerImages(System.Collections.ArrayList newValue)
		{
			undoPointerImages = newValue;
		}

		internal void SetUndoSendToBack(System.Collections.ArrayList newValue)
		{
			undoSendToBack = newValue;
		}

		internal void SetUndoBringToFront(System.Collections.ArrayList newValue)
		{
			undoBringToFront = newValue;
		}

		internal System.Drawing.Rectangle GetFocusRectangle()
		{
			return focusRectangle;
		}

		internal void SetFocusRectangle(System.Drawing.Rectangle newValue)
		{
			focusRectangle = newValue;
		}

		internal void SetFocusRectangleVisible(bool newValue)
		{
			showFocusRectangle = newValue;
		}

		private void InitializeComponent()
		{
			this.Name = c.ba(-1461419722);
		}
		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>

		protected override void Dispose( bool disposing )
		{			
			// No resources of its own are released here; the created bitmaps and images are left
			// to their holders.
			base.Dispose( disposing );

		}
		#endregion

		/// <summary>
		/// Must be called once before the control receives input or paints; it also fills the
		/// parent and picks a white background.
		/// </summary>
		public void Initialize()
		{
			// All painting happens in the Paint handler, drawn to an off-screen buffer and shown
			// at once, which avoids flicker while dragging.
			this.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);

			graphList = new GraphList();
			// NumberOfDrawUtils is the count sentinel of UtilType, so the array has one slot for
			// each tool listed before it.
			utils = new Util[(int)UtilType.NumberOfDrawUtils];

			utils[(int)UtilType.Selection] = new UtilSelect();
			utils[(int)UtilType.Pointer] = new UtilPointer();
			utils[(int)UtilType.Line] = new UtilLine();
			utils[(int)UtilType.Arrow] = new UtilArrow();
			utils[(int)UtilType.Rectangle] = new UtilRectangle();
			utils[(int)UtilType.Ellipse] = new UtilEllipse();
			utils[(int)UtilType.FreeHand] = new UtilFreeHand();
			utils[(int)UtilType.Text] = new UtilText();
			utils[(int)UtilType.Picture] = new UtilPicture();

			// FreeHand is the tool in use until SetActiveUtil or ActiveUtil changes it.
			activeUtil = UtilType.FreeHand;
			
			this.Dock = DockStyle.Fill;
			this.BackColor = Color.White;
			sendBackground = true;

		}

		/// <summary>
		/// Entry point used on the UI thread; it skips the marshalling step by passing true.
		/// </summary>
		public void ClipboardChanged()
		{
			ProcessClipboardChanged(true);
		}

		/*
		This method updates the paste state when the clipboard changes. As it can be
		called from either the UI thread or a background thread, access is guarded
		with a monitor and the work is invoked as a delegate to get back onto the UI thread.
		*/
		public void ProcessClipboardChanged(bool invoked)
		{
			// The monitor is also held during the branch that only posts itself, and the finally
			// block releases it on every path, including the early return.
			Monitor.Enter(this);
			try
			{
				if (!invoked)
				{
					object[] param = new Object[1];
					param[0] = true;
					// Posts this same method back to the control's thread with invoked set to
					// true, then returns without touching the clipboard.
					BeginInvoke(new UpdateHandler(this.ProcessClipboardChanged), param);
					return;
				}
				
				// With auto-paste on, a bitmap on the clipboard becomes the background, without an
				// undo record, and is broadcast.
				if(autoPaste &&  Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap))
				{
					SetBackgroundImage((System.Drawing.Image) (Clipboard.GetDataObject().GetData(DataFormats.Bitmap)), false, true);
				}

				DataFormats.Format drawingnodeFormat = DataFormats.GetFormat(c.ba(-1461419741));
				
				// This branch only ever disables paste; paste is enabled again only by a cut or
				// copy from this control.
				if((GraphList)Clipboard.GetDataObject().GetData(drawingnodeFormat.Name) == null )
				{
					pasteEnabled = false;			
					PasteEnabled(false);
				}	
			}
			catch (Exception ex)
			{
				// Any clipboard or event failure is shown to the user in a message box instead of
				// being raised.
				MessageBox.Show(ex.ToString(), c.ba(-1461419758));			
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		private void DrawFocusRectangle(System.Drawing.Graphics e)
		{
			// Skipped unless SetFocusRectangleVisible(true) was called.
			if(!showFocusRectangle) return;
			ControlPaint.DrawFocusRectangle(e,focusRectangle,Color.White,Color.Transparent);
		}

		private void Canvas_Resize(object sender, System.EventArgs e)
		{
			// Repaints the whole control at once so that the Whiteboard's rounded outline is
			// rebuilt for the new size.
			this.Refresh();
		}

		private void Canvas_Paint(object sender, PaintEventArgs e)
		{
			// A WhiteboardService owner paints nothing, although it still keeps the list and
			// handles commands.
			if(ownerType!=OwnerType.WhiteboardService)
			{
				SolidBrush backgroundBrush = new SolidBrush(System.Drawing.Color.Transparent);
				e.Graphics.FillRectangle(backgroundBrush, this.ClientRectangle);			

				// Source and destination are the same clip rectangle, so the image is drawn
				// unscaled at the control's origin and only the invalidated part is redrawn.
				if(backgroundImage != null)
					e.Graphics.DrawImage(backgroundImage, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
			
				
				// Shapes come after the background and the focus rectangle after the shapes, so
				// each layer covers the one before it.
				if(graphList != null)
					graphList.Draw(this,e.Graphics);

				DrawFocusRectangle(e.Graphics);

				backgroundBrush.Dispose();

				// Builds a path with square top corners and 16×16 arcs at the bottom corners; for
				// a 400×300 control the bottom-right arc sits in the box (384, 284, 16, 16) and
				// sweeps 0 to 90 degrees.
				if(ownerType==OwnerType.Whiteboard)
				{
					//make the lower corners of the window round
					float diameter = 8;
					float ownerX = 0;
					float ownerY = 0;
					float ownerWidth = this.Size.Width;
					float ownerHeight = this.Size.Height;

					Graphics graphics = e.Graphics;
				
					graphics.SmoothingMode = SmoothingMode.HighSpeed ;

					GraphicsPath path = new GraphicsPath();
					path.AddLine(ownerX, ownerY,ownerX + ownerWidth, ownerY);
					path.AddLine(ownerX + ownerWidth, ownerY + diameter,ownerX + ownerWidth, ownerY + ownerHeight - diameter*2);
					path.AddArc(ownerX + ownerWidth - diameter*2, ownerY + ownerHeight - diameter*2, diameter * 2, diameter * 2, 0, 90);
					path.AddLine(ownerX + ownerWidth - diameter*2, ownerY + ownerHeight, ownerX + diameter, ownerY + ownerHeight);
					path.AddArc(ownerX, ownerY + ownerHeight - diameter*2, diameter * 2, diameter * 2, 90, 90);
					path.AddLine(ownerX, ownerY + ownerHeight, ownerX, ownerY);
					path.CloseFigure();

					Pen pen = new Pen(Color.Transparent, 1);		
					graphics.DrawPath(pen, path);
					
					// Setting Region clips the control to the path, so the pixels outside the
					// rounded corners no longer belong to it and are neither drawn nor hit-tested.
					this.Region = new Region(path);
					pen.Dispose();
					path.Dispose();
				}
				
				// The snapshot fills with BackColor rather than transparency, draws the whole
				// background at native size and adds no focus rectangle, so it shows content only.
				if(drawBitmap)
				{
					drawing = new Bitmap(this.Width ,this.Height );				
					Graphics temp = Graphics.FromImage(drawing);				
					SolidBrush backBrush = new System.Drawing.SolidBrush(this.BackColor);
					temp.FillRectangle(backBrush, this.ClientRectangle);			
					backBrush.Dispose();
					
					if(backgroundImage != null)
						temp.DrawImage(backgroundImage, 0, 0, backgroundImage.Width, backgroundImage.Height);
					
					if(graphList != null)
						graphList.Draw(this,temp);

					temp.Dispose();
					
					drawBitmap = false;
				}
			}
		}

		private void Canvas_MouseDown(object sender, MouseEventArgs e)
		{
			// Taking focus here is what lets the KeyDown shortcuts reach this control after a
			// click.
			if (!ContainsFocus) Focus();
			if (e.Button == MouseButtons.Left)
			{
				// The current clip is saved before it is narrowed, so MouseUp can put it back
				// exactly.
				previousCursorClip = Cursor.Clip;
				Cursor.Clip = ownerBounds;
				utils[(int)activeUtil].OnMouseDown(this, e);
			}
			// A right click on a Whiteboard does not go to the tool; it stores the point for a
			// later paste and asks the host to show a context menu.
			if (e.Button == MouseButtons.Right && ownerType==OwnerType.Whiteboard)
			{
				Point point = new Point(e.X,e.Y);
				rightClickPoint = point;
				rightMouseDown = true;
				ShowContextMenu(GetContextMenuType(point),point);
			}
		}

		/// <summary>
		/// Returns a menu code: 0 when nothing is hit (everything is then unselected), 1 for
		/// pictures or mixed kinds, 2 for pointers only, 3 for text only, and 4 otherwise, such as
		/// shapes only. GetHandleNumberForPoint returning 0 counts as a hit on a graph's body. If
		/// hits exist but none is selected, the selection moves to the first hit in list order.
		/// Example: an unselected text at index 0 and a selected rectangle at index 1 are both hit;
		/// at i=0 UnselectAll runs and the text is selected, so the rectangle is no longer selected
		/// at i=1 and the result is 3.
		/// </summary>
		private int GetContextMenuType(Point point)
		{
			GraphList list;
			int i;
			GraphBase topmostHit;
			bool hit = false;

			topmostHit = null;
			list = new GraphList();
			for(i = 0; i < graphList.Count; ++i)
			{
				if((graphList[i].GetHandleNumberForPoint(point)) == 0)
				{
					hit = true;
					if(topmostHit == null)
					{
						topmostHit = graphList[i];
					}
					if(graphList[i].IsSelected())
					{
						list.Insert(graphList[i]);
					}
				}

				// This check sits inside the loop, so it fires at the first hit found while no
				// selected hit has been collected yet; afterwards the list is never empty.
				if(hit && list.Count == 0)
				{
					graphList.UnselectAll(this);
					topmostHit.SetSelected(true);
					Refresh();
					list.Insert(topmostHit);
				}
			}

			if((list.Count > 0) && hit)
			{
				int i2; 
				bool  isText, hasText, hasShape; 
				bool hasPicture = false; 
				bool hasPointer = false;

				hasText = false; 
				hasShape = false;
				// Each graph is counted under one kind only: pointer first, then picture, then
				// text, then the five shape classes.
				for(i2 = 0; i2 < list.Count; ++i2)
				{

					hasPointer |= list[i2] is GraphPointer;
					if(!(list[i2] is GraphPointer))
					{
						hasPicture |= list[i2] is GraphPicture;
						if(!(list[i2] is GraphPicture))
						{
							isText = list[i2] is GraphText;
							hasText |= isText;
							if(! isText)
							{
								hasShape |= list[i2] is GraphLine
									|| list[i2] is GraphArrow
									|| list[i2] is GraphRectangle
									|| list[i2] is GraphEllipse
									|| list[i2] is GraphFreeHand;
							}
						}
					}
				}
				// A picture anywhere in the set gives the general menu at once, whatever else is
				// selected.
				if(hasPicture)
				{
					return 1;
				}
				if(hasPointer)
				{
					if(!(hasText
						||hasShape))
					{
						return 2;
					}
					return 1;
				}
				if(hasText)
				{
					if(!hasShape)
					{
						return 3;
					}
					return 1;
				}
				return 4;
			}

			// Reached only when no graph was hit, since any hit leaves at least one entry in the
			// list.
			graphList.UnselectAll(this);
			Refresh();
			return 0;
		}

		private void Canvas_MouseMove(object sender, MouseEventArgs e)
		{
			// Left-button drags and plain hovering both go to the tool; moves with only the right
			// or middle button held are ignored.
			if (e.Button == MouseButtons.Left)
			{
				utils[(int)activeUtil].OnMouseMove(this, e);
			}
	
			else
			{ 
				if(e.Button== MouseButtons.None)
				{
					utils[(int)activeUtil].OnMouseMove(this, e); 
				}
			}
		}

		private void Canvas_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// The clip is restored before the tool runs, so it comes back even if the tool
				// fails.
				Cursor.Clip = previousCursorClip;
				// The tool's mouse-up is what fills movedGraphs, resizedGraph or addedGraph, so it
				// must run before the checks below.
				utils[(int)activeUtil].OnMouseUp(this, e);

				if (movedGraphs != null)
				{	
					// One Move message covers the whole group; each graph then updates the scroll
					// extent on its own.
					if(connected) SendMoveMessage();
					for(int i=0; i<movedGraphs.Count; ++i)
					{
						GraphBase memberForUndoMove = (GraphBase)movedGraphs[i];
						setGraphChangedMessage(memberForUndoMove);
					}
					movedGraphs = null;
				}
				
				if (resizedGraph != null)
				{	
					// SendResizeMessage checks connected itself, so only the extent update below
					// depends on the result.
					SendResizeMessage();
					setGraphChangedMessage(resizedGraph);
					resizedGraph = null;
				}

				if (addedGraph != null)
				{
					if(connected) 
					{
						// A new graph is announced on its own through GraphAdded instead of as a
						// GraphChanged command.
						GraphAdded(addedGraph);
						System.Console.WriteLine(c.ba(-1461419655) + addedGraph.ToString());
					}
					
					setGraphChangedMessage(addedGraph);

					addedGraph = null;
				}
			}
		}

		private void Canvas_DoubleClick(object sender, EventArgs e)
		{
			utils[(int)activeUtil].OnDoubleClick(this, e);
		}

		private void Canvas_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete and Ctrl+A/X/C/V work for every owner type; Ctrl+Z needs a Whiteboard with a
			// pending undo, and is the only shortcut left unmarked as handled.
			if (e.KeyCode == Keys.Delete)
			{
				DeleteSelected();
				Refresh();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.A)
			{
				graphList.SelectAll();
				Refresh();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.X)
			{
				CutToClipboard();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.C)
			{
				CopyToClipboard();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.V)
			{
				PasteFromClipboard();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.Z && undoStatus && ownerType==OwnerType.Whiteboard)
			{
				Undo();
			}
		}

		// wrapper to simulate external sent key press events
		public void OnKeyDown(object sender, KeyEventArgs e)
		{
			Canvas_KeyDown(sender,e);
		}

		/// <summary>
		/// Unselects everything before the switch and removes every child control from the canvas,
		/// so nothing the previous tool placed on it survives the switch.
		/// </summary>
		public void SetActiveUtil(Canvas.UtilType active)
		{
			graphList.UnselectAll(this);
			activeUtil = active;
			utils[(int)activeUtil].SetCursor(this);
			this.Controls.Clear();
			this.Refresh();
		}

		public void SelectAll()
		{
			graphList.SelectAll();
		}

		public void UnSelectAll()
		{
			graphList.UnselectAll(this);
		}

		public void DeleteSelected()
		{
			// Removal is followed by a full recompute of the scroll extent, since the removed
			// graphs may have set it.
			graphList.DeleteSelection(this);
			setReset();
		}

		public void ClearGraphList()
		{
			// Only empties the list: no repaint, no message and no undo record.
			graphList.Clear();
		}

		/// <summary>
		/// Applies the first non-null undo record in a fixed order, mirrors the change to peers
		/// while connected, then drops the record and disables undo, so there is one level of undo
		/// and no redo.
		/// </summary>
		public void Undo() 
		{
			if(this.undoAddedGraph != null)
			{
				// Undoing an add removes the graph by stamp and broadcasts it as a one-stamp
				// delete.
				graphList.Remove(undoAddedGraph.GetStamp());
				System.Collections.ArrayList temp = new ArrayList();
				temp.Add(undoAddedGraph.GetStamp());
				SendDeleteMessage(temp);
			}
			else if(this.undoResizedGraph != null)
			{
				// Builds a [stamp, x, y, width, height] record from the geometry undoResizedGraph
				// holds now and applies it through the same path as a received resize.
				System.Collections.ArrayList temp1 = setMementoAfterChange(undoResizedGraph);
				ProcessReceivedResizeArrayList(temp1);
				// SendResizeMessage reads the resizedGraph field, so it is pointed at the undo
				// graph only for the length of that call.
				resizedGraph=undoResizedGraph;
				SendResizeMessage();
				resizedGraph=null;
			}
			else if(this.undoMovedGraphs != null)
			{
				System.Collections.ArrayList temp2 = setMementoAfterMove(undoMovedGraphs);
				ProcessReceivedMoveArrayList(temp2);
				movedGraphs=undoMovedGraphs;
				SendMoveMessage();
				movedGraphs=null;
			}
			else if(this.undoDeletedGraphs != null) 
			{
				// Entries are [graph, index] pairs in ascending index order, so inserting them in
				// turn puts each graph back at its old position.
				for(int i=0;i<undoDeletedGraphs.Count;++i)
				{
					ArrayList t = (ArrayList)undoDeletedGraphs[i];
					GraphBase gb = (GraphBase)t[0];
					int index = int.Parse(t[1].ToString());
					if(gb is GraphText)
					{
						GraphText gt = (GraphText)gb;
						// A text graph gets its text box text and size restored before insert, the
						// same as a graph received from elsewhere.
						gt.GetTextBox().Text = gt.GetText();
						gt.FitToText(this);
						this.GraphList.Insert(gt, index);
						setGraphChangedMessage(gb, index);
					}
					else
					{
						graphList.Insert(gb, index);
						setGraphChangedMessage(gb, index);
					}
				}
			}
			else if(this.undoPastedStamps != null)
			{
				ProcessReceivedDeleteArrayList(undoPastedStamps);
				SendDeleteMessage(undoPastedStamps);
			}
			else if(this.undoColors != null)
			{
				ArrayList temp1 = (ArrayList)undoColors[0];
				ArrayList temp2 = (ArrayList)undoColors[1];
				// Each old value is applied and broadcast for its own single stamp, because the
				// values can differ from graph to graph.
				for (int i=0; i<temp2.Count; i++)
				{
					ArrayList temp3 = new ArrayList();
					temp3.Add(temp1[i]);
					setColorHandler(temp3, (Color)temp2[i]);
					SendColorMessage(temp3, (Color)temp2[i]);
				}
			}
			else if(this.undoWidths != null)
			{
				ArrayList temp1 = (ArrayList)undoWidths[0];
				ArrayList temp2 = (ArrayList)undoWidths[1];
				for (int i=0; i<temp2.Count; i++)
				{
					ArrayList temp3 = new ArrayList();
					temp3.Add(temp1[i]);
					setWidthHandler(temp3, int.Parse(temp2[i].ToString()));
					SendWidthMessage(temp3, int.Parse(temp2[i].ToString()));
				}
			}
			else if(this.undoFontFamilies != null)
			{
				ArrayList temp1 = (ArrayList)undoFontFamilies[0];
				ArrayList temp2 = (ArrayList)undoFontFamilies[1];
				for (int i=0; i<temp2.Count; i++)
				{
					ArrayList temp3 = new ArrayList();
					temp3.Add(temp1[i]);
					System.Drawing.FontFamily fF = System.Drawing.FontFamily.GenericSansSerif;
					try
					{
						// If the saved family name cannot be built into a FontFamily, the generic
						// sans-serif family is used instead.
						fF = new System.Drawing.FontFamily(temp2[i].ToString());
					}
					catch{}
					setFontFamilyHandler(temp3, fF);
					SendFontFamilyMessage(temp3, fF);
				}
			}
			else if(this.undoFontSizes != null)
			{
				ArrayList temp1 = (ArrayList)undoFontSizes[0];
				ArrayList temp2 = (ArrayList)undoFontSizes[1];
				for (int i=0; i<temp2.Count; i++)
				{
					ArrayList temp3 = new ArrayList();
					temp3.Add(temp1[i]);
					setFontSizeHandler(temp3, float.Parse(temp2[i].ToString()));
					SendFontSizeMessage(temp3, float.Parse(temp2[i].ToString()));
				}
			}
			else if(this.undoFontStyles != null)
			{
				ArrayList temp1 = (ArrayList)undoFontStyles[0];
				ArrayList temp2 = (ArrayList)undoFontStyles[1];
				for (int i=0; i<temp2.Count; i++)
				{
					ArrayList temp3 = new ArrayList();
					temp3.Add(temp1[i]);
					// The saved style is stored as text and turned back into a FontStyle by
					// ParseFontStyle.
					System.Drawing.FontStyle fS = ParseFontStyle(temp2[i].ToString());

					setFontStyleHandler(temp3, fS);
					SendFontStyleMessage(temp3, fS);
				}
			}
			else if(this.undoText != null)
			{
				// The text record holds one stamp and its old text, not parallel lists.
				Guid temp1=new Guid(undoText[0].ToString());
				string temp2=undoText[1].ToString();
				setTextHandler(temp1,temp2);
				SendTextMessage(temp1,temp2);
			}
			else if(this.undoBackground != null)
			{
				Image temp1 = (Image)undoBackground[1];
				// Undo is turned off here (considerUndo is false) and the change is broadcast; a
				// null previous image clears the background.
				SetBackgroundImage(temp1, false, true);
			}
			else if(this.undoPointerImages != null)
			{
				ArrayList temp1 = (ArrayList)undoPointerImages[0];
				ArrayList temp2 = (ArrayList)undoPointerImages[1];
				for (int i=0; i<temp2.Count; i++)
				{
					ArrayList temp3 = new ArrayList();
					temp3.Add(temp1[i]);
					Image temp4 = (Image)temp2[i];
					setPointerImageHandler(temp3, temp4);
					SendPointerImageMessage(temp3, temp4);
				}
			}
			else if(this.undoSendToBack != null) 
			{
				// Each graph is cloned, removed and reinserted at its saved index; then the whole
				// list is broadcast as one ChangeIndex command.
				for(int i=0;i<undoSendToBack.Count;++i)
				{
					ArrayList tempGraphBase = (ArrayList)undoSendToBack[i];
					Guid Stamp = new Guid(tempGraphBase[0].ToString());
					int index = int.Parse(tempGraphBase[1].ToString());
					GraphBase gb = graphList.GetObjectById(Stamp).Clone();
					graphList.Remove(Stamp);
					graphList.Insert(gb, index);
				}
				if(undoSendToBack.Count > 0) setGraphChangedMessage(undoSendToBack);
			}
			else if(this.undoBringToFront != null)
			{
				for(int i=0;i<undoBringToFront.Count;++i)
				{
					ArrayList tempGraphBase = (ArrayList)undoBringToFront[i];
					Guid Stamp = new Guid(tempGraphBase[0].ToString());
					int index = int.Parse(tempGraphBase[1].ToString());
					GraphBase gb = graphList.GetObjectById(Stamp).Clone();
					graphList.Remove(Stamp);
					graphList.Insert(gb, index);
				}
				if(undoBringToFront.Count > 0)
				{
					setGraphChangedMessage(undoBringToFront);
				}	
			}
		
			// Runs after every branch, even when no record was set.
			setReset();
			setUndoMembersNull();
			SetUndoStatus(false);
			Refresh();
		}

		public void setUndoMembersNull()
		{
			this.undoAddedGraph=null;
			this.undoPastedStamps=null;
			this.undoResizedGraph=null;
			this.undoMovedGraphs=null;
			this.undoDeletedGraphs=null;
			this.undoColors=null;
			this.undoWidths=null;
			this.undoFontFamilies=null;
			this.undoFontSizes=null;
			this.undoFontStyles=null;
			this.undoText=null;
			this.undoBackground=null;
			this.undoPointerImages=null;
			this.undoSendToBack=null;
			this.undoBringToFront=null;
		}

		public void SetUndoStatus(bool status)
		{
			// Host listeners hear the new state before the field is updated.
			UndoEnabled(status);
			undoStatus = status;
		}

		/// <summary>
		/// Required by GetThumbnailImage; returning false means scaling is never aborted.
		/// </summary>
		public bool ThumbnailCallback()
		{
			return false;
		}

		/// <summary>
		/// considerUndo stores the previous background as the only undo record, and otherwise any
		/// pending undo is discarded. send broadcasts the image as stored after scaling. With
		/// fitting on, the image is scaled to the client area without keeping its aspect ratio: a
		/// 1600×1200 image on an 800×500 canvas becomes 800×500.
		/// </summary>
		public void SetBackgroundImage(Image image, bool considerUndo, bool send)
		{
			Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);

			if (image != null)
			{
				if (considerUndo)
				{
					setUndoMembersNull();
					undoBackground = new ArrayList();
					if (backgroundImage != null) undoBackground.Add(BackgroundEnumeration.Change);
					else undoBackground.Add(BackgroundEnumeration.Clear);
							
					undoBackground.Add(backgroundImage);
					SetUndoStatus(true);
				}
				else
				{
					setUndoMembersNull();
					SetUndoStatus(false);
				}

				if(this.fitBackgroundImage)
				{
					backgroundImage = image.GetThumbnailImage(this.ClientRectangle.Width, this.ClientRectangle.Height, myCallback, IntPtr.Zero);
				}
				else
				{
					backgroundImage = image;
				}

				// The broadcast carries backgroundImage, which is the scaled copy when fitting is
				// on, not the image passed in.
				if (send) SetBackgroundImageHandler(BackgroundEnumeration.Change, backgroundImage);
				
				this.Refresh();
			}
			else
			{
				if(considerUndo)
				{
					setUndoMembersNull();
					undoBackground = new ArrayList();
					if (backgroundImage != null) undoBackground.Add(BackgroundEnumeration.Change);
					else undoBackground.Add(BackgroundEnumeration.Clear);
							
					undoBackground.Add(backgroundImage);
					SetUndoStatus(true);
				}
				else
				{
					setUndoMembersNull();
					SetUndoStatus(false);
				}
	
				backgroundImage = null;

				// A Clear message carries no image element.
				if (send) SetBackgroundImageHandler(BackgroundEnumeration.Clear, null);
				
				this.Refresh();
			}
		}

		public void SetPenColor(Color color, bool setCurrent)
		{
			// The new color goes through graphList; setCurrent also makes it the static default
			// stored on GraphBase.
			graphList.SetColor(this, color);
			if (setCurrent)
				GraphBase.SetLatestPenColor(color);
			Refresh();
		}

		public void SetPenWidth(int width, bool setCurrent)
		{
			graphList.SetPenWidth(this, width);
			if (setCurrent)
				GraphBase.SetLatestPenWidth(width);
			Refresh();
		}

		public void SetFontFamily(FontFamily fFamily, bool setCurrent)
		{
			graphList.SetFontFamily(this, fFamily);
			if (setCurrent)
				GraphText.SetLatestFontFamily(fFamily);
			Refresh();
		}

		public void SetFontSize(float size, bool setCurrent)
		{
			graphList.SetFontSize(this, size);
			if (setCurrent)
				GraphText.SetLatestFontSize(size);
			Refresh();
		}

		public void SetFontStyle(FontStyle fStyle, bool setCurrent)
		{
			graphList.SetFontStyle(this, fStyle);
			if (setCurrent)
				GraphText.SetLatestFontStyle(fStyle);
			Refresh();
		}

		public void SetPointerImage(Image img, bool setCurrent)
		{
			graphList.SetPointerImage(this, img);
			if(setCurrent)
				GraphPointer.SetGlobalImage(img);
			Refresh();
		}

		/// <summary>
		/// Adds a picture at its native pixel size with its top-left at (x, y), selects it and
		/// repaints only its drawing area.
		/// </summary>
		public void SetPictureImage(Image img, int x, int y)
		{
			GraphPicture gp = new GraphPicture(img, x, y, img.Width, img.Height);

			graphList.Insert(gp);
			graphList.Select(gp.GetStamp());

			setGraphChangedMessage(gp);

			if (connected)
			{
				GraphAdded(this.GraphList[0]);
				System.Console.WriteLine(c.ba(-1461419655) + this.GraphList[0].ToString());
			}
			this.Invalidate(gp.GetDrawingArea(this));
		}

		public void CutToClipboard()
		{
			ProcessCutToClipboard(true);
		}

		/// <summary>
		/// invoked false means the caller may be off the UI thread: the method posts itself back
		/// with true and returns.
		/// </summary>
		public void ProcessCutToClipboard(bool invoked)
		{
			if ( !invoked )
			{
				object[] param = new Object[1];
				param[0] = true;
				BeginInvoke(new UpdateHandler(this.ProcessCutToClipboard), param);
				return;
			}
		
			ArrayList deleted = new ArrayList();
			ArrayList undoDelete = new ArrayList();
			
			DataFormats.Format drawingnodeFormat = DataFormats.GetFormat(c.ba(-1461419741));
			GraphList dnCollection = new GraphList();
			
			// Walks from the end so that removing an entry does not shift the indices still to be
			// visited.
			for (int i = graphList.Count - 1; i >= 0; --i)
			{
				if (graphList[i].IsSelected())
				{
					deleted.Add(graphList[i].GetStamp());
					ArrayList thg = new ArrayList();
					thg.Add(graphList[i]);
					thg.Add(i);
					undoDelete.Add(thg);
					// Clones go to the clipboard, so later edits to the canvas do not change what
					// a paste inserts.
					dnCollection.Insert(graphList[i].Clone());
					graphList.Remove(graphList[i].GetStamp());
				}
			}			

			// The clipboard is overwritten even when nothing is selected, leaving an empty list
			// there while paste is enabled.
			Clipboard.SetDataObject(new DataObject(drawingnodeFormat.Name, dnCollection));

			if(undoDelete.Count > 0) 
			{
				setUndoMembersNull();
				// The entries were collected from high index to low; reversing them gives the
				// ascending order Undo needs. Example: cutting indices 1 and 3 records
				// (g3,3),(g1,1), reversed to (g1,1),(g3,3), so g1 goes back at 1 and then g3 at 3.
				undoDelete.Reverse();
				undoDeletedGraphs = undoDelete;
				SetUndoStatus(true);
				SendDeleteMessage(deleted);
			}
			
			setReset();

			PasteEnabled(true);
			pasteEnabled = true;

			Refresh();
		}

		public void CopyToClipboard()
		{
			ProcessCopyToClipboard(true);
		}
	
		public void ProcessCopyToClipboard(bool invoked)
		{
			if (!invoked)
			{
				object[] param = new Object[1];
				param[0] = true;
				BeginInvoke(new UpdateHandler(this.ProcessCopyToClipboard), param);
				return;
			}
		
			DataFormats.Format drawingnodeFormat = DataFormats.GetFormat(c.ba(-1461419741));

			GraphList dnCollection = new GraphList();
			
			// Copies the selection as clones without removing anything or changing the undo
			// record.
			for(int i=0; i< graphList.SelectionCount(); ++i)  
			{
				GraphBase gb = graphList.GetSelectedObject(i);
				dnCollection.Insert(gb.Clone());
			}

			Clipboard.SetDataObject(new DataObject(drawingnodeFormat.Name, dnCollection ));
			
			setReset();

			PasteEnabled(true);
			pasteEnabled = true;
		}

		public void PasteFromClipboard()
		{
			ProcessPasteFromClipboard(true);
		}

		/// <summary>
		/// Pasted graphs are clones with new stamps, placed as a group, selected and recorded for
		/// undo.
		/// </summary>
		public void ProcessPasteFromClipboard(bool invoked)
		{
			Rectangle r;

			if (!invoked)
			{
				object[] param = new Object[1];
				param[0] = true;
				BeginInvoke(new UpdateHandler(this.ProcessPasteFromClipboard), param);
				return;
			}
			if(pasteEnabled)
			{
				DataFormats.Format drawingnodeFormat = DataFormats.GetFormat(c.ba(-1461419741));

				GraphList dnCollectionTemp;
				if((dnCollectionTemp = (GraphList)Clipboard.GetDataObject().GetData(drawingnodeFormat.Name)) != null)
				{
					if(dnCollectionTemp.Count>=0)
					{
						graphList.UnselectAll(this);
						setUndoMembersNull();
						undoPastedStamps=new ArrayList();
						SetUndoStatus(true);
					}
					GraphBase gb;
					ArrayList collectionOfPastedGraphBases = new ArrayList();

					r = this.ClientRectangle;
					int minX = r.Right;
					int minY = r.Bottom;
					int maxX=0,maxY=0;
					int i;
					// Each clone gets a fresh Guid so repeated pastes never share a stamp. Bounds
					// are combined into one box: (50,40,30,20) and (100,90,10,10) give a min of
					// (50,40) and a max of (110,100).
					for (i = 0; i < dnCollectionTemp.Count; ++i)
					{
						gb = dnCollectionTemp[i].Clone();
						gb.SetStamp(Guid.NewGuid());
						collectionOfPastedGraphBases.Add(gb);

						r = gb.GetBounds();
						if (r.X < minX)
						{
							minX = r.X;
						}
						if (r.Y < minY)
						{
							minY = r.Y;
						}
						if (r.Right > maxX)
						{
							maxX = r.Right;
						}
						if (r.Bottom > maxY)
						{
							maxY = r.Bottom;
						}
					}

					for (int j=0; j < collectionOfPastedGraphBases.Count; ++j)
					{
						gb = (GraphBase)collectionOfPastedGraphBases[j];
						// After a right click the group's top-left is moved to the click: with min
						// (50,40) and a click at (200,150), each graph moves by (150,110).
						if(this.rightMouseDown)
						{
							int xOffset = rightClickPoint.X-minX;
							int yOffset = rightClickPoint.Y-minY;
							gb.Move(xOffset, yOffset);
						}
						else 
						{
							if(this.ownerType==OwnerType.Whiteboard)
							{
								gb.Move(10, 10);
							}
							// A MarkerTool paste whose box would pass the control's Bounds is
							// moved so its top-left sits at (0,0); otherwise it is offset by
							// 10,10. A WhiteboardService paste is not moved.
							if (this.ownerType == OwnerType.MarkerTool)
							{
								//paste in the upper left corner if it does not fit
								if(maxX > this.Bounds.Right || maxY > this.Bounds.Bottom)
								{
									gb.Move(-minX, -minY);
								}	
								else
								{
									gb.Move(10, 10);
								}	
							}
						}
						
						this.GraphList.Insert(gb);
						undoPastedStamps.Add(gb.GetStamp());

						// Only pasted graphs end up selected, since everything was unselected
						// before insertion.
						gb.SetSelected(true);

						if (connected)
						{
							GraphAdded(gb);
							System.Console.WriteLine(c.ba(-1461419655) + gb.ToString());
						}
					}
					
					setReset();

					if(dnCollectionTemp.Count >= 0 && !rightMouseDown)
					{
						// Copies the pasted, shifted clones back to the clipboard, so each further
						// Ctrl+V lands 10 pixels below and to the right of the one before.
						CopyToClipboard();					
					}
					Refresh();
				}
			}
		}
	
		public void SetSendToBack()
		{
			graphList.MoveSelectionToFront(this);
		}

		public void SetBringToFront()
		{
			graphList.MoveSelectionToBack(this);
		}

		/// <summary>
		/// AddWithIndex command [type, graph, index]; the receiver inserts the graph at that index.
		/// </summary>
		private void setGraphChangedMessage(GraphBase gb, int index)
		{
			if(connected)
			{
				ArrayList condition = new ArrayList();
				condition.Add(CommandType.AddWithIndex);
				condition.Add(gb);
				condition.Add(index);
				GraphChanged(condition);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.AddWithIndex.ToString());
			}
		}

		/// <summary>
		/// ChangeIndex command [type, list of [stamp, index]].
		/// </summary>
		private void setGraphChangedMessage(ArrayList group)
		{
			if(connected)
			{
				ArrayList condition = new ArrayList();
				condition.Add(CommandType.ChangeIndex);
				condition.Add(group);
				GraphChanged(condition);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.ChangeIndex.ToString());
			}
		}

		private void SendMoveMessage()
		{		
			if (connected)
			{
				ArrayList condition = new ArrayList();
				condition.Add(CommandType.Move);
				// Reads the movedGraphs field, so callers must set it before calling.
				ArrayList temp = setMementoAfterMove(movedGraphs);
				condition.Add(temp);
				GraphChanged(condition);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.Move.ToString());
			}
		}

		/// <summary>
		/// Builds one [stamp, a, b, c, d] record of strings per graph: for free-hand shapes the
		/// first and last pen points, for lines and arrows the start and end points, otherwise
		/// bounds x, y, width, height. The receiver passes the four numbers straight to
		/// SetPosition, so what they mean depends on the graph type.
		/// </summary>
		private ArrayList setMementoAfterMove(ArrayList gbc)
		{
			ArrayList condition;
			ArrayList managerOfGraphBase = new ArrayList();
			for(int i=0;i<gbc.Count;++i)
			{
				condition = new ArrayList();
				condition.Add(((GraphBase)gbc[i]).GetStamp().ToString());
				if(gbc[i] is GraphFreeHand)
				{
					ArrayList tempArrayList = ((GraphFreeHand)gbc[i]).GetPen();
					Point p1 = (Point)tempArrayList[0];
					condition.Add(p1.X.ToString());
					condition.Add(p1.Y.ToString());

					// The pen list must not be empty, because both its first and its last point
					// are read.
					Point p2 = (Point)tempArrayList[tempArrayList.Count-1];
					condition.Add(p2.X.ToString());
					condition.Add(p2.Y.ToString());
				}
				else if(gbc[i] is GraphLine)
				{
					GraphLine tempGL = (GraphLine)gbc[i];
					condition.Add(tempGL.GetStartPoint().X.ToString());
					condition.Add(tempGL.GetStartPoint().Y.ToString());
					condition.Add(tempGL.GetEndPoint().X.ToString());
					condition.Add(tempGL.GetEndPoint().Y.ToString());
				}
				else if(gbc[i] is GraphArrow)
				{
					GraphArrow tempGA = (GraphArrow)gbc[i];
					condition.Add(tempGA.GetStartPoint().X.ToString());
					condition.Add(tempGA.GetStartPoint().Y.ToString());
					condition.Add(tempGA.GetEndPoint().X.ToString());
					condition.Add(tempGA.GetEndPoint().Y.ToString());
				}
				else 
				{
					condition.Add(((GraphBase)gbc[i]).GetBounds().X.ToString());
					condition.Add(((GraphBase)gbc[i]).GetBounds().Y.ToString());
					
					condition.Add(((GraphBase)gbc[i]).GetBounds().Width.ToString());
					condition.Add(((GraphBase)gbc[i]).GetBounds().Height.ToString());
				}

				managerOfGraphBase.Add(condition);
			}

			return managerOfGraphBase;
		}

 
		private void SendResizeMessage()
		{		
			if (connected)
			{
				ArrayList condition = new ArrayList();
				condition.Add(CommandType.Resize);
				ArrayList temp = setMementoAfterChange(resizedGraph);
				condition.Add(temp);
				GraphChanged(condition);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.Resize.ToString());
			}
		}

		/// <summary>
		/// Single-graph version of the move record; it has no free-hand branch, so free-hand shapes
		/// are sent as bounds.
		/// </summary>
		private ArrayList setMementoAfterChange(GraphBase gb)
		{
			ArrayList condition = new ArrayList();
			condition.Add(gb.GetStamp().ToString());
			if(gb is GraphLine)
			{
				GraphLine tempGL = (GraphLine)gb;
				condition.Add(tempGL.GetStartPoint().X.ToString());
				condition.Add(tempGL.GetStartPoint().Y.ToString());
				condition.Add(tempGL.GetEndPoint().X.ToString());
				condition.Add(tempGL.GetEndPoint().Y.ToString());
			}
			else if(gb is GraphArrow)
			{
				GraphArrow tempGA = (GraphArrow)gb;
				condition.Add(tempGA.GetStartPoint().X.ToString());
				condition.Add(tempGA.GetStartPoint().Y.ToString());
				condition.Add(tempGA.GetEndPoint().X.ToString());
				condition.Add(tempGA.GetEndPoint().Y.ToString());
			}
			else 
			{
				condition.Add(gb.GetBounds().X.ToString());
				condition.Add(gb.GetBounds().Y.ToString());
				
				condition.Add(gb.GetBounds().Width.ToString());
				condition.Add(gb.GetBounds().Height.ToString());
			}
			return condition;
		}

 
		/// <summary>
		/// Stamps may be Guids or strings, since the receiver rebuilds each one from its ToString
		/// form.
		/// </summary>
		public void SendDeleteMessage(ArrayList stamps)
		{
			if(connected)
			{
				ArrayList guids = new ArrayList();
				guids.Add(CommandType.Delete);
				guids.Add(stamps);			
				GraphChanged(guids);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.Delete.ToString());
			}
		}

		/// <summary>
		/// Sends the whole list object and the current background, which may be null, as one All
		/// command.
		/// </summary>
		public void SendAll()
		{
			if(connected)
			{
				ArrayList condition = new ArrayList();
				condition.Add(CommandType.All);
				condition.Add(graphList);
				condition.Add(backgroundImage);
				GraphChanged(condition);	
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.All.ToString());
			}
		}

		private void SetBackgroundImageHandler(BackgroundEnumeration typeOfChange, Image send)
		{
			if(connected && sendBackground)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.Background);
				bigList.Add(typeOfChange);
				// Only a Change carries the image as a third element.
				if(typeOfChange == BackgroundEnumeration.Change) bigList.Add(send);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.Background.ToString() 
					+ c.ba(-1461419669) + typeOfChange.ToString());
			}
		}

		/// <summary>
		/// Style commands share one shape: [type, stamps list, value]; the receiver looks up every
		/// listed stamp.
		/// </summary>
		internal void SendPointerImageMessage(System.Collections.ArrayList stamps, Image image)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.Pointer);
				bigList.Add(stamps);
				bigList.Add(image);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.Pointer.ToString());
			}
		}

		internal void SendColorMessage(System.Collections.ArrayList stamps, Color color)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.GraphColor);
				bigList.Add(stamps);
				bigList.Add(color);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.GraphColor.ToString());
			}
		}

		internal void SendWidthMessage(System.Collections.ArrayList stamps, int width)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.GraphWidth);
				bigList.Add(stamps);
				bigList.Add(width);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.GraphWidth.ToString());
			}
		}
		/// <summary>
		/// Text is the one style command with a single stamp instead of a list.
		/// </summary>
		internal void SendTextMessage(Guid stamp, string text)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.Text);
				bigList.Add(stamp);
				bigList.Add(text);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.Text.ToString());
			}
		}

		internal void SendFontFamilyMessage(System.Collections.ArrayList stamps, FontFamily family)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.FontFamily);
				bigList.Add(stamps);
				// The family is sent by name, and the receiver builds a new FontFamily from that
				// name.
				bigList.Add(family.Name);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.FontFamily.ToString());
			}
		}
	
		internal void SendFontSizeMessage(System.Collections.ArrayList stamps, float size)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.FontSize);
				bigList.Add(stamps);
				bigList.Add(size);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.FontSize.ToString());
			}
		}

		internal void SendFontStyleMessage(System.Collections.ArrayList stamps, FontStyle style)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.FontStyle);
				bigList.Add(stamps);
				bigList.Add(style);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.FontStyle.ToString());
			}
		}

		internal void SendBringToFrontMessage(System.Collections.ArrayList stamps)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.BringToFront);
				bigList.Add(stamps);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.BringToFront.ToString());
			}
		}

		internal void SendSendToBackMessage(System.Collections.ArrayList stamps)
		{
			if(connected)
			{
				ArrayList bigList = new ArrayList();
				bigList.Add(CommandType.SendToBack);
				bigList.Add(stamps);
				GraphChanged(bigList);
				System.Console.WriteLine(c.ba(-1461419655) + CommandType.SendToBack.ToString());
			}
		}

		/// <summary>
		/// A command list triggers a full repaint; a single graph invalidates only its own drawing
		/// area.
		/// </summary>
		public void Received(Object received)
		{
			if(received is System.Collections.ArrayList)
			{
				receivedArrayList((System.Collections.ArrayList) received);
				this.receivedStatus=true;
				this.Refresh();
			}
			else if(received is GraphBase)
			{
				receivedGraphBase((GraphBase) received);
				this.Invalidate(((GraphBase)received).GetDrawingArea(this));
			}
		}

		/// <summary>
		/// A graph whose stamp is already in the list is ignored, so the same graph is never
		/// inserted twice.
		/// </summary>
		private void receivedGraphBase(GraphBase gb)
		{
			bool Exists = false;
			for(int i=0; i<graphList.Count; i++)
			{
				if((graphList[i]).GetStamp()==gb.GetStamp()){
					Exists=true;
					break;
				}
			}

			if(!Exists)
			{
				AddGraph(gb);
			
				this.receivedStatus=true;
		
				System.Console.WriteLine(c.ba(-1461419695) + gb.ToString());
			}
		}

		/// <summary>
		/// A text graph gets its text box refilled and resized before it is inserted; the final
		/// call only updates the scroll extent.
		/// </summary>
		internal void AddGraph(GraphBase graph)
		{
			if (graph is GraphText)
			{
				GraphText gt = (GraphText)graph;
				gt.GetTextBox().Text = gt.GetText();
				gt.FitToText(this);
				this.GraphList.Insert(gt);
			}
			else
			{
				this.GraphList.Insert(graph);
				this.Invalidate(graph.GetDrawingArea(this));
			}
			setGraphChangedMessage(graph);
		}

		/// <summary>
		/// Dispatches on the CommandType at index 0; every later index is cast or parsed for that
		/// type, and a failed cast or parse lands in the catch block.
		/// </summary>
		private void receivedArrayList(System.Collections.ArrayList group)
		{
			try
			{
				CommandType type = (CommandType)group[0];
				switch (type)
				{
					case CommandType.All:
						// Replaces the list object itself and sets the background without undo and
						// without sending it on.
						graphList = (GraphList) group[1];
						SetBackgroundImage((System.Drawing.Image)group[2], false, false);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.All.ToString());
						break;

					case CommandType.Background:
						switch ((BackgroundEnumeration)group[1])
						{
							case BackgroundEnumeration.Change:
								backgroundImage = (System.Drawing.Image)group[2];
								SetBackgroundImage(backgroundImage, false, false);
								System.Console.WriteLine(c.ba(-1461419695) + BackgroundEnumeration.Change.ToString());
								break;
						
							case BackgroundEnumeration.Clear:
								SetBackgroundImage(null, false, false);
								System.Console.WriteLine(c.ba(-1461419695) + BackgroundEnumeration.Clear.ToString());
								break;
						}
						break;

					case CommandType.AddWithIndex:
						ArrayList condition;
						GraphBase gb = (GraphBase)group[1];
						// The index goes through ToString and Parse, so it may arrive as an int or
						// as a string.
						int index = int.Parse(group[2].ToString());
						graphList.Insert(gb, index);
						break;

					case CommandType.ChangeIndex:
						condition = (ArrayList)group[1];
						receivedArrayListOfChangedIndex(condition);
		
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.ChangeIndex.ToString());
						break;

					case CommandType.Delete:
						condition = (ArrayList)group[1];
						ProcessReceivedDeleteArrayList(condition);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.Delete.ToString());							
						break;
					
					case CommandType.Select:
						// Everything is unselected before the listed stamps are selected.
						graphList.UnselectAll(this);
						condition = (ArrayList)group[1];
						ProcessReceivedSelectArrayList(condition);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.Select.ToString());
						break;

					case CommandType.Resize:
						condition = (ArrayList)group[1];
						ProcessReceivedResizeArrayList(condition);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.Resize.ToString());
						break;

					case CommandType.Move:
						condition = (ArrayList)group[1];
						ProcessReceivedMoveArrayList(condition);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.Move.ToString());
						break;

					case CommandType.GraphColor:
						ArrayList tempGraphIDColor = (ArrayList)group[1];
						Color tempColor = (Color)group[2];
						setColorHandler(tempGraphIDColor, tempColor);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.GraphColor.ToString());
						break;

					case CommandType.GraphWidth:
						ArrayList tempGraphIDWidth = (ArrayList)group[1];
						int width = int.Parse(group[2].ToString());
						setWidthHandler(tempGraphIDWidth, width);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.GraphWidth.ToString());
						break;

					case CommandType.Text:
						Guid temp1=new Guid(group[1].ToString());
						string temp2=group[2].ToString();
						setTextHandler(temp1,temp2);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.Text.ToString());
						break;
					
					case CommandType.FontFamily:
						ArrayList tempGraphIDFontFamily = (ArrayList)group[1];
						FontFamily tempFF = new FontFamily(group[2].ToString());
						setFontFamilyHandler(tempGraphIDFontFamily, tempFF);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.FontFamily.ToString());
						break;

					case CommandType.FontSize:
						ArrayList tempGraphIDFontSize = (ArrayList)group[1];
						float tempFontSize = float.Parse(group[2].ToString());
						setFontSizeHandler(tempGraphIDFontSize, tempFontSize);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.FontSize.ToString());
						break;

					case CommandType.FontStyle:
						ArrayList tempGraphIDFontStyle = (ArrayList)group[1];
						FontStyle tempFontStyle = (FontStyle)group[2];
						setFontStyleHandler(tempGraphIDFontStyle, tempFontStyle);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.FontStyle.ToString());
						break;

					case CommandType.Pointer:
						ArrayList tempGraphIDPointerImage = (ArrayList)group[1];
						Image tempImage = (Image)group[2];
						setPointerImageHandler(tempGraphIDPointerImage, tempImage);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.Pointer.ToString());
						break;

					case CommandType.BringToFront:
						ArrayList tempGraphIDBringToFront = (ArrayList)group[1];						
						BringToFrontHandler(tempGraphIDBringToFront);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.BringToFront.ToString());
						break;

					case CommandType.SendToBack:
						ArrayList tempGraphIDSendToBack = (ArrayList)group[1];
						SendToBackHandler(tempGraphIDSendToBack);
						System.Console.WriteLine(c.ba(-1461419695) + CommandType.SendToBack.ToString());
						break;
				}
				// Reached only when the command ran without an exception.
				setReset();
			}
			catch (Exception e)
			{
				// Flattens the failed command, nesting one level deep, into one console line;
				// whatever the command had already applied stays in place.
				string tempString=null;
				for (int i=0;i<group.Count;i++)
				{
					if (group[i] is ArrayList)
					{
						ArrayList tempAL = (ArrayList)group[i];
						for (int j=0;j<tempAL.Count;j++)
						{
							tempString+= c.ba(-1461419669) + tempAL[j].ToString();
						}
					}
					else tempString+= c.ba(-1461419669) + group[i].ToString();
				}
				System.Console.WriteLine(c.ba(-1461419711) + tempString + c.ba(-1461419586) + e.Message);
			}
		}

		/// <summary>
		/// Maps a name to a single FontStyle value; any name not matched, including the first one
		/// compared, gives Regular.
		/// </summary>
		private System.Drawing.FontStyle ParseFontStyle(string name)
		{
			System.Drawing.FontStyle rv = System.Drawing.FontStyle.Regular;
			if(!(name==c.ba(-1461419631)))
			{
				if(name==c.ba(-1461419645))
				{
					rv = System.Drawing.FontStyle.Bold;
				}
				else if(name==c.ba(-1461419634))
				{
					rv = System.Drawing.FontStyle.Italic;
				}
				else if(name==c.ba(-1461419525))
				{
					rv = System.Drawing.FontStyle.Underline;
				}
				else if(name==c.ba(-1461419541))
				{
					rv = System.Drawing.FontStyle.Strikeout;
				}
				else
				{
					rv = System.Drawing.FontStyle.Regular;
				}
			}
			else
			{
				rv = System.Drawing.FontStyle.Regular;
			}
			return rv;
		}

		/// <summary>
		/// Entries are applied in order, so each index is taken against the list as it stands after
		/// the entries before it; every stamp must be in the list for the clone call.
		/// </summary>
		private void receivedArrayListOfChangedIndex(ArrayList group)
		{
			for(int i=0;i<group.Count;++i)
			{
				// contains any data
				ArrayList IndexList = (ArrayList)group[i];
				// GraphBase id
				Guid stamp = new Guid(IndexList[0].ToString());
				// Index
				int index = int.Parse(IndexList[1].ToString());												
				// take it out
				GraphBase temp = graphList.GetObjectById(stamp).Clone();
				graphList.Remove(stamp);
				// put it back to right index
				graphList.Insert(temp, index);			
			}
		}

		/// <summary>
		/// Every entry's ToString form must parse as a Guid, or Guid throws.
		/// </summary>
		private void ProcessReceivedDeleteArrayList(ArrayList group)
		{
			for(int i=0;i<group.Count;++i)
			{
				Guid stamp = new Guid(group[i].ToString());
				graphList.Remove(stamp);
			}
		}

		private void ProcessReceivedSelectArrayList(ArrayList group)
		{
			this.GraphList.UnselectAll(this);
			for(int i=0;i<group.Count;++i)
			{
				Guid guid = new Guid(group[i].ToString());
				this.GraphList.Select(guid);		
			}
		}

		/// <summary>
		/// Expects one record [stamp, x, y, width, height] as built by setMementoAfterChange.
		/// </summary>
		private void ProcessReceivedResizeArrayList(ArrayList group)
		{
			Guid stamp;		
			stamp = new Guid(group[0].ToString());
			int x;
			x = int.Parse(group[1].ToString());
			int y;
			y = int.Parse(group[2].ToString());
			int width;
			width = int.Parse(group[3].ToString());
			int height;
			height = int.Parse(group[4].ToString());
			this.GraphList.SetPosition(stamp, x, y, width, height);
		}

		/// <summary>
		/// Expects a list of records as built by setMementoAfterMove; dx and dy are passed as the
		/// last two SetPosition arguments, the same slots a resize uses.
		/// </summary>
		private void ProcessReceivedMoveArrayList(ArrayList group)
		{
			for(int i=0;i<group.Count;++i)
			{
				ArrayList temp = (ArrayList)group[i];
				Guid stamp;

				int x;
				int y;
				int dx;
				int dy;
				stamp = new Guid(temp[0].ToString());
				x = int.Parse(temp[1].ToString());
				y = int.Parse(temp[2].ToString());
				dx = int.Parse(temp[3].ToString());
				dy = int.Parse(temp[4].ToString());

				this.GraphList.SetPosition(stamp, x, y, dx, dy);
			}
		}

		/// <summary>
		/// Scans the whole list for each stamp, so the cost grows with stamps × graphs; stamps not
		/// found are skipped.
		/// </summary>
		private void setColorHandler(ArrayList group, Color color)
		{
			for(int i=0;i<group.Count;++i)
			{
				Guid stamp = new Guid(group[i].ToString());
				for(int j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						this.GraphList[j].SetPenColor(color);
					}
				}
			}
		}

		private void setWidthHandler(ArrayList group, int width)
		{
			for(int i=0;i<group.Count;++i)
			{
				Guid stamp = new Guid(group[i].ToString());
				for(int j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						this.GraphList[j].SetPenWidth(width);
					}
				}
			}
		}

		/// <summary>
		/// Sets both the stored text and the visible text box, then refits the graph; a stamp for a
		/// non-text graph has no effect.
		/// </summary>
		internal void setTextHandler(Guid stamp,string temp)
		{
			for(int i=0; i<this.GraphList.Count; ++i )
			{
				if(this.GraphList[i].GetStamp()==stamp)
				{
	
					GraphBase TempGraphBase = this.GraphList[i];
					
					if(TempGraphBase is GraphText)
					{
						GraphText tempGraphText = (GraphText)TempGraphBase;
						tempGraphText.SetText(temp);
						tempGraphText.GetTextBox().Text = temp;
						tempGraphText.FitToText(this);
					}
				}
			}
		}

		/// <summary>
		/// Font changes apply only to text graphs; other graphs with a matching stamp are left as
		/// they are.
		/// </summary>
		private void setFontFamilyHandler(ArrayList group, FontFamily family)
		{
			for(int i=0;i<group.Count;++i)
			{
				Guid stamp = new Guid(group[i].ToString());
				for(int j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						GraphBase temp = this.GraphList[j];
						if(temp is GraphText)
						{
							((GraphText)temp).SetFontFamily(family);
						}
					}
				}
			}
		}

		private void setFontSizeHandler(ArrayList group, float size)
		{
			for(int i=0;i<group.Count;++i)
			{
				Guid stamp = new Guid(group[i].ToString());
				for(int j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						GraphBase temp = this.GraphList[j];
						if(temp is GraphText)
						{
							((GraphText)temp).SetFontSize(size);
						}
					}
				}
			}
		}

		private void setFontStyleHandler(ArrayList group, FontStyle style)
		{
			for(int i=0;i<group.Count;++i)
			{
				Guid stamp = new Guid(group[i].ToString());
				for(int j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						GraphBase temp = this.GraphList[j];
						if(temp is GraphText)
						{
							((GraphText)temp).SetFontStyle(style);
						}
					}
				}
			}
		}
			
		/// <summary>
		/// Only pointer graphs take the image.
		/// </summary>
		private void setPointerImageHandler(ArrayList group, Image image)
		{
			for(int i=0;i<group.Count;++i)
			{
				Guid stamp = new Guid(group[i].ToString());
				for(int j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						GraphBase TempGraphBase = this.GraphList[j];
						if(TempGraphBase is GraphPointer)
						{
							((GraphPointer)TempGraphBase).SetImage(image);
						}
					}
				}
			}
		}

		/// <summary>
		/// Matching graphs are taken out in the order their stamps are listed, then re-added with
		/// Insert, the same call used for new graphs.
		/// </summary>
		private void BringToFrontHandler(ArrayList group)
		{		
			int i,j,k;

			ArrayList tempAL = new ArrayList();
			for(k=0; k< group.Count; ++k)
			{
				Guid stamp = new Guid(group[k].ToString());
				for(j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						tempAL.Add(this.graphList[j]);
						this.graphList.Remove(this.GraphList[j].GetStamp());
					}
				}
			}

			for(i=0; i<tempAL.Count; i++)
			{
				this.graphList.Insert((GraphBase)tempAL[i]);
			}
		}

		/// <summary>
		/// Stamps are walked from last to first, and the graphs are re-added with Add instead of
		/// Insert.
		/// </summary>
		private void SendToBackHandler(ArrayList group)
		{			
			int i,j,k;

			ArrayList tempAL = new ArrayList();
			for(k=group.Count-1; k>=0; --k)
			{
				Guid stamp = new Guid(group[k].ToString());
				for(j=0; j<this.GraphList.Count; ++j )
				{
					if(this.GraphList[j].GetStamp()==stamp)
					{
						tempAL.Add(this.graphList[j]);
						this.graphList.Remove(this.GraphList[j].GetStamp());
					}
				}
			}

			for(i=0; i<tempAL.Count; i++)
			{
				this.graphList.Add((GraphBase)tempAL[i]);
			}
		}

		/// <summary>
		/// Sends nothing despite its name: on a Whiteboard it grows the scroll extent to include
		/// this graph's bottom-right corner. If this graph set the current maximum and has shrunk
		/// below it, a full recompute runs instead. Example: maxRight 300 came from graph A and A's
		/// right edge is now 250, so setReset recomputes; a graph with right 400 simply raises
		/// maxRight to 400.
		/// </summary>
		private void setGraphChangedMessage(GraphBase gb)
		{
			if ((ownerType == OwnerType.Whiteboard) && (gb!=null))
			{
				int distanceModifier = 0;
				System.Drawing.Point gbPoint = new Point(gb.GetBounds().Right + distanceModifier, gb.GetBounds().Bottom + distanceModifier);
				if(gb.GetStamp()==this.rightmostGraph && gb.GetBounds().Right < this.maxRight)
				{
					this.setReset();
					return;
				}
				if(gb.GetStamp()==this.bottommostGraph && gb.GetBounds().Bottom < this.maxBottom)
				{
					this.setReset();
					return;
				}

				if(gbPoint.X > this.maxRight) 
				{
					this.maxRight=gbPoint.X;
					this.rightmostGraph=gb.GetStamp();
				}
				
				if(gbPoint.Y > this.maxBottom) 
				{
					this.maxBottom=gbPoint.Y;
					this.bottommostGraph=gb.GetStamp();
				}
				try
				{
					((System.Windows.Forms.ScrollableControl)this.Parent).AutoScrollMinSize = new Size(maxRight, maxBottom);
				}
				catch(Exception){}
			}
		}

		/// <summary>
		/// Whiteboard only: starts a low-priority STA thread whose only job is to post the
		/// recompute back to the UI thread.
		/// </summary>
		private void setReset()
		{
			//create a new thread
			if (ownerType == OwnerType.Whiteboard)
			{
				resetThread = new Thread(new ThreadStart(this.setResetAsynchronous));
				resetThread.SetApartmentState(ApartmentState.STA);
				resetThread.Priority=ThreadPriority.BelowNormal;
				resetThread.Start();
			}
		}
		
		//the method served asynchronously
		private void setResetAsynchronous()
		{
			// On the worker thread this just posts itself to the UI thread; the recompute runs
			// there.
			if (this.InvokeRequired)
				this.BeginInvoke(new ReSetThreadHandler(this.setResetAsynchronous));
			else
			{
				// Starts from zero and empty Guids, then adds a 5-pixel margin to each graph: a
				// single graph with right 120 and bottom 80 gives an AutoScrollMinSize of 125×85.
				this.maxBottom=0;
				this.maxRight=0;
				this.rightmostGraph=new Guid();
				this.bottommostGraph=new Guid();
				
				for(int i=0; i<graphList.Count; ++i)
				{
					GraphBase temp = graphList[i];
					
					int distanceModifier = 5;
					System.Drawing.Point gbPoint = new Point(temp.GetBounds().Right + distanceModifier, temp.GetBounds().Bottom + distanceModifier);
					
					if(gbPoint.X>this.maxRight) 
					{
						this.maxRight=gbPoint.X;
						this.rightmostGraph=temp.GetStamp();
					}
					
					if(gbPoint.Y>this.maxBottom) 
					{
						this.maxBottom=gbPoint.Y;
						this.bottommostGraph=temp.GetStamp();
					}
				}
				((System.Windows.Forms.ScrollableControl)this.Parent).AutoScrollMinSize = new Size(maxRight, maxBottom);
				resetThread.Abort();
				return;
			}
		}

		private enum BackgroundEnumeration
		{
			Change, 
			Clear
		}

		private delegate void SafeUpdate();
		/// <summary>
		/// Used with BeginInvoke so the clipboard methods can re-enter on the UI thread with
		/// invoked set to true.
		/// </summary>
		private delegate void UpdateHandler(bool invoked);
		private delegate void DelReset();
		private delegate void ReSetThreadHandler();

		/// <summary>
		/// Tag at index 0 of every command list sent through GraphChanged and read by
		/// receivedArrayList; Select is only handled on receipt in this class.
		/// </summary>
		public enum CommandType
		{
			Select,
			AddWithIndex,
			ChangeIndex,
			Resize,
			Move,
			Delete,
			All,
			Background,
			Pointer,
			GraphColor,
			GraphWidth,
			Text,
			FontFamily,
			FontSize,
			FontStyle,
			BringToFront,
			SendToBack
		}

		/// <summary>
		/// Whiteboard turns on rounded corners, right-click menus, Ctrl+Z and scroll-extent
		/// tracking; MarkerTool changes paste placement; WhiteboardService skips painting.
		/// </summary>
		public enum OwnerType
		{
			Whiteboard,
			MarkerTool,
			WhiteboardService
		};

		/// <summary>
		/// NumberOfDrawUtils is a count, not a tool: it sizes the utils array and must stay last.
		/// </summary>
		public enum UtilType
		{
			Selection,
			Pointer,
			Line,
			Arrow,
			Rectangle,
			Ellipse,
			FreeHand,
			Text,
			Picture,
			NumberOfDrawUtils
		};
	}
}
