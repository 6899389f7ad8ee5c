/*
 * The events Canvas raises to its host: a shape added, a change to send to connected canvases, the
 * paste and undo states, and a right click asking for a context menu.
 */
using System.Collections;
using System.Drawing;

namespace DrawControl
{
	/// <summary>
	/// A shape was added on the canvas
	/// </summary>
	public delegate void GraphAddedHandler(GraphBase graph);

	/// <summary>
	/// A change to pass on: the CommandType first, then its data
	/// </summary>
	public delegate void GraphChangedHandler(ArrayList change);

	/// <summary>
	/// Paste became possible or impossible
	/// </summary>
	public delegate void PasteEnabledHandler(bool enabled);

	/// <summary>
	/// Undo became possible or impossible
	/// </summary>
	public delegate void UndoEnabledHandler(bool enabled);

	/// <summary>
	/// Right click: menu type 0 - nothing under the point, 1 - mixed or picture, 2 - pointers,
	/// 3 - texts, 4 - other shapes
	/// </summary>
	public delegate void ContextMenuColorAndWidthHandler(int menuType, Point point);
}
