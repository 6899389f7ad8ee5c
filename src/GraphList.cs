/*
 * Keeps the drawing surface's items in one ordered ArrayList and applies selection, deletion,
 * restacking and property changes to them. Draw paints from the last index down to index 0, so
 * index 0 ends up over every other item. Each bulk change first records the old values next to the
 * affected ids and then changes the items. Only when at least one item changed does it call the
 * canvas, always in this order: setUndoMembersNull, the matching AddUndo method,
 * SetUndoStatus(true), then the matching Send message. Saving writes the full type name and the
 * list under keys that include an order number. Loading rebuilds the list through a fresh instance
 * of the stored type.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Reflection;
using System.Globalization;
using System.Drawing;



namespace DrawControl
{
	[Serializable]
	public class GraphList
	{
		/// <summary>
		/// Stacking order of the items: index 0 is painted last, so it sits on top. Every member
		/// casts items to GraphBase, so only GraphBase objects may be stored here.
		/// </summary>
		private ArrayList graphList;

		public GraphList()
		{
			graphList = new ArrayList();
		}

		/// <summary>
		/// Rebuilds the list from a SerializationInfo. It reads the stored type name under the
		/// order-0 key and creates that type from this assembly through its public parameterless
		/// constructor. That instance then reads its list under the same order number, and this
		/// object adopts the list. The stored name must be a GraphList type in this assembly, or
		/// the cast below fails.
		/// </summary>
		protected GraphList(SerializationInfo info,StreamingContext context)
		{
			graphList = new ArrayList();
			//get the name of class instance stored in first level
			string getType = info.GetString(
				String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("o\u243c惞©ˋ氀᛹繫愎观\uf270\uda29₟\u05ce"), 0));
			//use this class name to create a new instance of the same class
			object temp = Assembly.GetExecutingAssembly().CreateInstance(getType);
			//call LoadFromStream method of the new object
			((GraphList)temp).LoadFromStream(info, 0);
			//then, initialize local member of this list with these of the stored data
			graphList = ((GraphList)temp).graphList;
		}

		public int Count
		{
			get{ return graphList.Count; }
		}

		/// <summary>
		/// Counts the items whose IsSelected is true; an empty list gives 0.
		/// </summary>
		internal int SelectionCount()
		{
			int selectedCount = 0;

			foreach( GraphBase item in graphList)
			{
				if ( item.IsSelected() )
				{
					++selectedCount;
				}
			}

			return selectedCount;
		}

		internal void Draw(Canvas canvas, Graphics graphics)
		{
			GraphBase gb;
			// Walks from the highest index down, so index 0 is painted last and covers the rest.
			// Handles are drawn right after their own item, so an item painted later can cover
			// them.
			for( int i = graphList.Count - 1; i >= 0; i-- )
			{
				gb = (GraphBase)this.graphList[i];
				gb.Draw(canvas, graphics);
				if ( gb.IsSelected() ) gb.DrawTracker(graphics);
			}
		}

		public GraphBase this[int index]
		{
			get
			{
				// An index out of range returns null instead of throwing, so callers must check
				// for null.
				if( index < 0 || index >= graphList.Count )
					return null;
				else
					return (GraphBase)graphList[index];
			}
		}

		internal void Clear()
		{
			graphList.Clear();
		}

		//return null if element not found.
		internal GraphBase GetSelectedObject(int position)
		{
			// j counts the selected items seen so far, and position counts from zero among the
			// selected items in list order. Example: with items at indices 1 and 4 selected,
			// position 1 returns the item at index 4 and position 2 returns null.
			int j = -1;
			foreach( GraphBase item in graphList)
			{
				if ( item.IsSelected() )
				{
					++j;
					if ( j == position ) return item;
				}
			}
			return null;
		}

		//return null if element not found.
		internal GraphBase GetObjectById(Guid id)
		{
			// If ids repeat, the first match in list order is returned.
			for(int i = 0; i < graphList.Count; ++i)
			{
				if ( ((GraphBase)graphList[i]).GetStamp() == id)
				{
					return (GraphBase)graphList[i];
				}
			}
			return null;
		}

		internal void Insert(GraphBase graph)
		{
			// New items go to index 0, which Draw paints last, so they appear over everything
			// else.
			graphList.Insert(0, graph);
		}

		internal void Insert(GraphBase graph, int pos)
		{
			graphList.Insert(pos, graph);
		}

		internal void Add(GraphBase graph)
		{
			// Appending puts the item at the end, which is painted first and so lies beneath all
			// others.
			graphList.Add(graph);
		}

		internal void SelectAll()
		{
			foreach ( GraphBase gr in graphList)
			{
				gr.SetSelected(true);
			}
		}

		internal void UnselectAll(Canvas canvas)
		{
			foreach ( GraphBase gr in graphList)
			{
				gr.SetSelected(false);
			}
			// Also removes every child control of the canvas, so any control hosted on it
			// disappears when the selection is cleared.
			canvas.Controls.Clear();
		}

		internal void SelectInRectangle(Canvas canvas, Rectangle selectRectangle)
		{
			// Clearing first makes the band replace the selection instead of extending it; each
			// item whose rectangle intersects the band becomes selected.
			UnselectAll(canvas);
			foreach (GraphBase gr in this.graphList)
			{
				if( gr.IsFullyInRectangle(selectRectangle) )
				{
					gr.SetSelected(true);
				}
			}
		}

		internal void Select(Guid id)
		{
			// Adds to the current selection without clearing it; every item carrying the id is
			// selected.
			for( int i = graphList.Count - 1; i >= 0; i-- )
			{
				if ( ((GraphBase)graphList[i]).GetStamp() == id )
				{
					((GraphBase)graphList[i]).SetSelected(true);
				}
			}
		}

		internal void DeleteSelection(Canvas drawCanvas)
		{
			ArrayList undoInfo = new ArrayList();
			ArrayList idsToRemove = new ArrayList();
			// Walking backwards keeps the lower indices valid after an item is removed. Each undo
			// item is a two-element list holding the shape and its old index.
			for( int i = graphList.Count - 1; i >= 0; i-- )
			{
				if( ((GraphBase)graphList[i]).IsSelected() )
				{
					ArrayList undoItem = new ArrayList();
					undoItem.Add(graphList[i]);
					undoItem.Add(i);
					undoInfo.Add(undoItem);
					idsToRemove.Add(((GraphBase)graphList[i]).GetStamp());
					Delete(drawCanvas, ((GraphBase)graphList[i]).GetStamp());
				}
			}
			drawCanvas.Controls.Clear();
			// The undo record and the delete message happen only when something was removed; child
			// controls are cleared either way.
			if(idsToRemove.Count > 0)
			{
				drawCanvas.setUndoMembersNull();
				// Entries were gathered from high to low index, and reversing them gives ascending
				// order, so reinserting each one at its stored index restores the list. Example:
				// [A,B,C] with A and C selected records (C,2),(A,0). After reversing, inserting A
				// at 0 gives [A,B], and then inserting C at 2 gives [A,B,C].
				undoInfo.Reverse();
				drawCanvas.SetUndoDeletedGraphs(undoInfo);
				drawCanvas.SetUndoStatus(true);

				drawCanvas.SendDeleteMessage(idsToRemove);
			}
		}

		internal void Delete(Canvas drawCanvas, Guid id)
		{
			// Removes every item whose id matches, scanning backwards so that RemoveAt does not
			// skip the next item.
			for( int i = graphList.Count - 1; i >= 0; i-- )
			{
				if ( ((GraphBase)graphList[i]).GetStamp() == id )
				{
					graphList.RemoveAt(i);
				}
			}
		}

		internal void Remove(Guid id)
		{
			for( int i = graphList.Count - 1; i >= 0; i-- )
			{
				if ( ((GraphBase)graphList[i]).GetStamp() == id )
				{
					graphList.RemoveAt(i);
				}
			}
		}

		internal void SetPosition(Guid id, int left, int top, int width, int height)
		{
			// Passes the new bounds to every item with the id; nothing is recorded for undo and no
			// message is sent.
			for( int i = graphList.Count - 1; i >= 0; i-- )
			{
				if ( ((GraphBase)graphList[i]).GetStamp() == id )
				{
					((GraphBase)graphList[i]).SetBounds(left, top, width, height);
				}
			}
		}

		internal void SetColor(Canvas drawCanvas, Color color)
		{
			ArrayList listIds;
			ArrayList colors = new ArrayList();
			listIds = new ArrayList();
			foreach ( GraphBase gr in graphList)
			{
				if ( gr.IsSelected() )
				{
					// The old colour is read before SetColor overwrites it. The colors and listIds
					// lists are parallel: position k of colors belongs to the id at position k,
					// which lets undo restore each item.
					colors.Add(gr.GetPenColor());
					gr.SetPenColor(color);
					listIds.Add(gr.GetStamp());
				}
			}
			if (listIds.Count > 0)
			{
				drawCanvas.setUndoMembersNull();
				ArrayList undoInfo = new ArrayList();
				undoInfo.Add(listIds);
				undoInfo.Add(colors);
				drawCanvas.SetUndoColors(undoInfo);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendColorMessage(listIds, color);
			}
		}

		internal void SetPenWidth(Canvas drawCanvas, int penWidth)
		{
			ArrayList listIds, undoInfo;
			ArrayList penWidths = new ArrayList();
			listIds = new ArrayList();
			foreach ( GraphBase gr in graphList)
			{
				if ( gr.IsSelected() )
				{
					// Same parallel layout as SetColor: each old pen width sits at the same
					// position as its id.
					penWidths.Add(gr.GetPenWidth());
					gr.SetPenWidth(penWidth);
					listIds.Add(gr.GetStamp());
				}
			}
			if (listIds.Count > 0)
			{
				drawCanvas.setUndoMembersNull();
				undoInfo = new ArrayList();
				undoInfo.Add(listIds);
				undoInfo.Add(penWidths);
				drawCanvas.SetUndoWidths(undoInfo);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendWidthMessage(listIds, penWidth);
			}
		}

		internal void SetFontFamily(Canvas drawCanvas, FontFamily fontFamily)
		{
			ArrayList listIds, undoInfo;
			ArrayList fontNames = new ArrayList();
			listIds = new ArrayList();
			foreach ( GraphBase gr in graphList)
			{
				// Only selected GraphText items take part. Other selected shapes are left out of
				// both the change and the undo record, and if none are text nothing is recorded.
				if ( gr.IsSelected() && gr is GraphText )
				{
					GraphText grt = (GraphText)gr;
					fontNames.Add(grt.GetFontFamily());
					grt.SetFontFamily(fontFamily);
					listIds.Add(gr.GetStamp());
				}
			}

			if (listIds.Count > 0)
			{
				drawCanvas.setUndoMembersNull();
				undoInfo = new ArrayList();
				undoInfo.Add(listIds);
				undoInfo.Add(fontNames);
				drawCanvas.SetUndoFontFamilies(undoInfo);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendFontFamilyMessage(listIds, fontFamily);
			}
		}

		internal void SetFontSize(Canvas drawCanvas, float fontSize)
		{
			ArrayList listIds, undoInfo;
			ArrayList fontSizes = new ArrayList();
			listIds = new ArrayList();
			foreach ( GraphBase gr in graphList)
			{
				if ( gr.IsSelected() && gr is GraphText)
				{
					GraphText grt = (GraphText)gr;
					fontSizes.Add(grt.GetFontSize());
					grt.SetFontSize(fontSize);
					listIds.Add(gr.GetStamp());
				}
			}

			if (listIds.Count > 0)
			{
				drawCanvas.setUndoMembersNull();
				undoInfo = new ArrayList();
				undoInfo.Add(listIds);
				undoInfo.Add(fontSizes);
				drawCanvas.SetUndoFontSizes(undoInfo);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendFontSizeMessage(listIds, fontSize);
			}
		}

		internal void SetFontStyle(Canvas drawCanvas, FontStyle fontStyle)
		{
			ArrayList listIds, undoInfo;
			ArrayList fontStyles = new ArrayList();
			listIds = new ArrayList();

			foreach ( GraphBase gr in graphList)
			{
				if ( gr.IsSelected() && gr is GraphText)
				{
					GraphText grt = (GraphText)gr;
					fontStyles.Add(grt.GetFontStyle());
					grt.SetFontStyle(fontStyle);
					listIds.Add(grt.GetStamp());
				}
			}
			if (listIds.Count > 0)
			{
				drawCanvas.setUndoMembersNull();
				undoInfo = new ArrayList();
				undoInfo.Add(listIds);
				undoInfo.Add(fontStyles);
				drawCanvas.SetUndoFontStyles(undoInfo);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendFontStyleMessage(listIds, fontStyle);
			}
		}

		internal void SetPointerImage(Canvas drawCanvas, Image image)
		{
			ArrayList listIds, changedItems;
			ArrayList imagesByIds = new ArrayList();
			listIds = new ArrayList();
			foreach ( GraphBase gr in graphList)
			{
				// Only selected GraphPointer items change. Their previous images are stored
				// parallel to their ids.
				if ( gr is GraphPointer && gr.IsSelected() )
				{
					GraphPointer grp = (GraphPointer)gr;
					imagesByIds.Add(grp.GetImage());
					grp.SetImage(image);
					listIds.Add(grp.GetStamp());
				}
			}
			if (listIds.Count > 0)
			{
				drawCanvas.setUndoMembersNull();
				changedItems = new ArrayList();
				changedItems.Add(listIds);
				changedItems.Add(imagesByIds);
				drawCanvas.SetUndoPointerImages(changedItems);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendPointerImageMessage(listIds, image);
			}
		}

		internal bool MoveSelectionToBack(Canvas drawCanvas)
		{
			int i;
			ArrayList movedItems;
			int j;
			ArrayList undoInfo;

			ArrayList undoMoveIndexes = new ArrayList();
			ArrayList ids = new ArrayList();
			movedItems = new ArrayList();
			// Collects the selected items from the highest index down, removes them, and records
			// an (id, old index) pair for each, highest index first.
			for( i = graphList.Count - 1; i >= 0; i-- )
			{
				if( ((GraphBase)graphList[i]).IsSelected() )
				{
					GraphBase gr = ((GraphBase)graphList[i]);
					undoInfo = new ArrayList();
					undoInfo.Add(gr.GetStamp());
					undoInfo.Add(i);
					undoMoveIndexes.Add(undoInfo);
					ids.Add(gr.GetStamp());
					movedItems.Add(graphList[i]);
					graphList.RemoveAt(i);
				}
			}

			// Inserting each item at 0 in the gathered order keeps the selected items at the start
			// of the list in their original relative order. Example: [A,B,C,D] with B and D
			// selected gathers [D,B]. Inserting D and then B gives [B,D,A,C].
			for( j = 0; j < movedItems.Count; j++ )
			{
				graphList.Insert(0, movedItems[j]);
			}
			if( ids.Count > 0 )
			{
				drawCanvas.setUndoMembersNull();
				drawCanvas.SetUndoBringToFront(undoMoveIndexes);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendBringToFrontMessage(ids);
			}
			// Refresh runs even when nothing moved; the return value tells the caller whether
			// anything did.
			drawCanvas.Refresh();
			return movedItems.Count > 0;
		}

		internal bool MoveSelectionToFront(Canvas drawCanvas)
		{
			int i;
			ArrayList movedItems;
			int j;
			ArrayList undoInfo;

			ArrayList undoMoveIndexes = new ArrayList();
			ArrayList ids = new ArrayList();
			movedItems = new ArrayList();
			for( i = graphList.Count - 1; i >= 0; i-- )
			{
				if( ((GraphBase)graphList[i]).IsSelected() )
				{
					GraphBase gr = ((GraphBase)graphList[i]);
					undoInfo = new ArrayList();
					undoInfo.Add(gr.GetStamp());
					undoInfo.Add(i);
					undoMoveIndexes.Add(undoInfo);
					ids.Add(gr.GetStamp());
					movedItems.Add(graphList[i]);
					graphList.RemoveAt(i);
				}
			}

			// Appending from the last gathered item backwards keeps the selected items' relative
			// order at the end. Example: [A,B,C,D] with B and D selected gathers [D,B] and yields
			// [A,C,B,D].
			for( j = movedItems.Count - 1; j >= 0; j-- )
			{
				graphList.Add(movedItems[j]);
			}
			if( ids.Count > 0 )
			{
				drawCanvas.setUndoMembersNull();
				drawCanvas.SetUndoSendToBack(undoMoveIndexes);
				drawCanvas.SetUndoStatus(true);
				drawCanvas.SendSendToBackMessage(ids);
			}
			drawCanvas.Refresh();
			return movedItems.Count > 0;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		internal void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			//first of all, put in output stream the name of full class
			info.AddValue(String.Format(GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("o\u243c惞©ˋ氀᛹繫愎观\uf270\uda29₟\u05ce"), 0), GetType().FullName);
			//then, put in output stream all other data stored in this class
			SaveToStream(info, 0);
		}

		/// <summary>
		/// The order number is part of the key, so several lists can share one SerializationInfo;
		/// LoadFromStream must be given the same number.
		/// </summary>
		internal void SaveToStream(SerializationInfo info, int orderNumber)
		{
			info.AddValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n䶯捭愴"), orderNumber), graphList);
		}

		internal void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			// The stored value must be an ArrayList, because it is cast directly.
			graphList = (ArrayList)info.GetValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("n䶯捭愴"), orderNumber), typeof(ArrayList));
		}
	}
}
