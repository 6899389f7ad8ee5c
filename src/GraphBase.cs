/*
 * Defines the state every canvas shape shares (pen colour, pen width, a Guid stamp, a selection
 * flag) and the abstract drawing, moving, handle and hit-test operations subclasses implement. New
 * shapes take colour and width from static defaults through Initialize; deserialised ones take
 * them from the stream through InitSerialized. Handle drawing and handle rectangles are built here
 * from each subclass's HandleCount and GetHandle. For saving, a subclass writes its own keys and
 * then calls SaveBaseObjectsToStream, every key being a name, the delimiter and an order number.
 */
using System;
using System.Text;
using System.Drawing;
using System.Runtime.Serialization;
using System.Reflection;
using System.Globalization;

namespace DrawControl
{
	/// <summary>
	/// Abstract class from which specific graph elements derive
	/// </summary>
	public abstract class GraphBase : ISerializable
	{
		#region Fields

		/// <summary>
		/// Color of the object
		/// </summary>
		protected Color penColor;
		
		/// <summary>
		/// Width of the pen
		/// </summary>
		protected int penWidth;
		
		/// <summary>
		/// ID used to stamp the object
		/// </summary>
		protected Guid stamp;
		
		/// <summary>
		/// Selection flag
		/// </summary>
		protected bool selected;

		#endregion

		#region Abstrac Methods

		/// <summary>
		/// Draw the object on a Canvas using specified Graphics object
		/// </summary>
		/// <param name="canvas">Canvas object</param>
		/// <param name="g">Graphics object used to draw</param>
		internal abstract void Draw(Canvas canvas, Graphics g);

		/// <summary>
		/// Move the object with a given x and y offset
		/// </summary>
		/// <param name="xOffset">x offset</param>
		/// <param name="yOffset">y offset</param>
		internal abstract void Move(int xOffset, int yOffset);

		/// <summary>
		/// Set new bounds for the object
		/// </summary>
		/// <param name="x1">x for top left point</param>
		/// <param name="y1">y for top left point</param>
		/// <param name="x2">x for bottom right point</param>
		/// <param name="y2">y for bottom right point</param>
		internal abstract void SetBounds(int x1, int y1, int x2, int y2);

		/// <summary>
		/// Get point for a particular number of manipulation handle
		/// </summary>
		/// <param name="handleNumber">number of manipulation handle</param>
		/// <returns>Point</returns>
		internal abstract Point GetHandle(int handleNumber);

		/// <summary>
		/// Set the point for a particular number of manipulation handle
		/// </summary>
		/// <param name="point">new point</param>
		/// <param name="handleNumber">number of manipulation handle</param>
		internal abstract void SetHandle(Point point, int handleNumber);

		/// <summary>
		/// Get the drawing area of the object
		/// </summary>
		/// <param name="canvas">Canvas object</param>
		/// <returns>Rectangle</returns>
		internal abstract Rectangle GetDrawingArea(Canvas canvas);

		/// <summary>
		/// Check, whether the object is fully covered by a rectangle
		/// </summary>
		/// <param name="rectangle">reference rectangle</param>
		/// <returns>true - fully covered, false - not</returns>
		internal abstract bool IsFullyInRectangle(Rectangle rectangle);

		/// <summary>
		/// Get the bounding rectangle of the object
		/// </summary>
		/// <returns>Rectangle</returns>
		internal abstract Rectangle GetBounds();

		/// <summary>
		/// Get the number of the manipulation handle under a point
		/// </summary>
		/// <param name="point">point to test</param>
		/// <returns>handle number, 0 - object hit, -1 - nothing</returns>
		internal abstract int GetHandleNumberForPoint(Point point);

		/// <summary>
		/// Check, whether the object is hit by a point
		/// </summary>
		/// <param name="point">point to test</param>
		/// <returns>true - hit, false - not</returns>
		internal abstract bool IsHitByPoint(Point point);

		#endregion

		/// <summary>
		/// Default constructor
		/// </summary>
		protected GraphBase()
		{
		}

		// Color and width which will be used for drawing for all new created
		// objects
		protected static Color latestPenColor = Color.Black;
		/// <summary>
		/// These statics are shared by all shapes and copied by Initialize; changing them through
		/// the setters affects only shapes created afterwards, not existing ones.
		/// </summary>
		protected static int latestPenWidth = 1;

		#region Standard Read/Write Methods

		/// <summary>
		/// Get the pen color of the object
		/// </summary>
		/// <returns>Color</returns>
		internal Color GetPenColor()
		{
			return penColor;
		}

		/// <summary>
		/// Set the pen color for the object
		/// </summary>
		/// <param name="newValue">new color</param>
		internal void SetPenColor(Color newValue)
		{
			penColor = newValue;
		}

		/// <summary>
		/// Get the pen width of the object
		/// </summary>
		/// <returns>integer</returns>
		internal int GetPenWidth()
		{
			return penWidth;
		}

		/// <summary>
		/// Set the pen width for the object
		/// </summary>
		/// <param name="newValue">width</param>
		internal void SetPenWidth(int newValue)
		{
			// No range check is made; the value becomes the Pen width in Draw and, for arrows,
			// also sets the head size 10 + width.
			penWidth = newValue;
		}

		/// <summary>
		/// Get the stamp (ID) of the object
		/// </summary>
		/// <returns>Guid</returns>
		internal Guid GetStamp()
		{
			return stamp;
		}

		/// <summary>
		/// Set the stamp (ID) for a new created object
		/// </summary>
		/// <param name="newValue"></param>
		internal void SetStamp(Guid newValue)
		{
			stamp = newValue;
		}

		/// <summary>
		/// Get selection flag
		/// </summary>
		/// <returns>true if selected</returns>
		internal bool IsSelected()
		{
			return selected;
		}

		/// <summary>
		/// Set selection flag
		/// </summary>
		/// <param name="newValue">selection flag</param>
		internal void SetSelected(bool newValue)
		{
			selected = newValue;
		}

		/// <summary>
		/// Number of manipulation handles on the object
		/// </summary>
		internal virtual int HandleCount
		{
			// Defaults to 0, in which case DrawTracker draws nothing and GetHandle is never called
			// for handles.
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Set color which will be used for all new created objects
		/// </summary>
		/// <param name="newValue">color</param>
		internal static void SetLatestPenColor(Color newValue)
		{
			latestPenColor = newValue;
		}

		/// <summary>
		/// Set width which will be used for all new created objects
		/// </summary>
		/// <param name="newValue">width</param>
		internal static void SetLatestPenWidth(int newValue)
		{
			latestPenWidth = newValue;
		}

		#endregion
		
		/// <summary>
		/// Initialize and inner parametes values (runs only if object
		/// was interactively created using mouse pointer)
		/// </summary>
		protected void Initialize()
		{
			// Called from the public and internal constructors; the serialization constructors
			// overwrite these values afterwards through InitSerialized.
			penColor = latestPenColor;
			penWidth = latestPenWidth;

			// Every call stamps a fresh Guid, so the throwaway instances created while loading get
			// one too, until LoadFromStream replaces it.
			stamp = Guid.NewGuid();
		}

		/// <summary>
		/// Initialize the object, if serialized from other object
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		protected void InitSerialized(SerializationInfo info)
		{
			// Get back type
			string graphTypeName = info.GetString(
                string.Format(CultureInfo.InvariantCulture,
                    "{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
                    GraphConsts.Type, 0));
			// Makes another throwaway instance of the saved type, loads the order-0 keys into it,
			// and copies only colour, width and stamp; the caller copies its own geometry
			// separately. The type name must resolve in this assembly to a class with a public
			// parameterless constructor, or CreateInstance returns null and the load call throws.
			object graphObj = Assembly.GetExecutingAssembly().CreateInstance(
				graphTypeName);
			((GraphBase)graphObj).LoadFromStream(info, 0);

			penColor = ((GraphBase)graphObj).GetPenColor();
			penWidth = ((GraphBase)graphObj).GetPenWidth();
			stamp = ((GraphBase)graphObj).GetStamp();
		}

		/// <summary>
		/// Make a copy of the object
		/// </summary>
		/// <returns></returns>
		internal GraphBase Clone()
		{
			// MemberwiseClone is shallow: points, colours and the stamp are copied, so the clone
			// carries the same Guid. Reference fields in subclasses, such as point lists or cached
			// paths and regions, are shared between the copy and the original.
			return (GraphBase)this.MemberwiseClone();
		}

		/// <summary>
		/// Draw manipulation handles
		/// </summary>
		/// <param name="g">Graphics object used to draw</param>
		internal void DrawTracker(Graphics g)
		{
			// Handles are drawn only for selected shapes.
			if (!IsSelected())
				return;

            Pen pen;
            SolidBrush brush;

			// Each handle is a filled black 6×6 square with a white 1-pixel outline drawn over it;
			// the pen and brush are disposed after the loop.
			pen = new Pen(Color.White, 1);
			brush = new SolidBrush(Color.Black);
			for (int i = 1; i <= HandleCount; i++)
			{
				g.FillRectangle(brush, GetHandleRectangle(i));
				g.DrawRectangle(pen, GetHandleRectangle(i));
			}

			pen.Dispose();			
			brush.Dispose();
		}

		/// <summary>
		/// Get rectangle object for specified manipulation handle number
		/// </summary>
		/// <param name="handleNumber">number of manipulation handle</param>
		/// <returns>Rectangle</returns>
		protected Rectangle GetHandleRectangle(int handleNumber)
		{
			// Centres a 6×6 square on the handle point, so a handle at (100,100) gives
			// (97,97,6,6). GetHandleNumberForPoint tests the same rectangle, so the painted and
			// clickable handles match.
			Point point = GetHandle(handleNumber);
			return new Rectangle(point.X-3, point.Y-3, 6, 6);
		}

		/// <summary>
		/// Transform the object (if needed)
		/// </summary>
		internal virtual void Transform()
		{
		}

		#region Serialization Methods

		/// <summary>
		/// Inner method used to store object's data to SerializationInfo
		/// </summary>
		/// <param name="info"></param>
		protected void SaveBaseObjectsToStream(SerializationInfo info, 
			int orderNumber)
		{
			// The colour is stored as a 32-bit ARGB int. Color.FromArgb on load yields an unnamed
			// colour, so a named colour such as Black compares unequal to Color.Black after a
			// round trip even though the ARGB matches.
			info.AddValue(string.Format(CultureInfo.InvariantCulture, 
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Color, orderNumber),
				penColor.ToArgb());
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.PenW, orderNumber), penWidth);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Id, orderNumber), GetStamp());
		}

		/// <summary>
		/// Inner method used to restore object from SerializationInfo
		/// </summary>
		/// <param name="info"></param>
		protected void LoadBaseObjectsFromStream(SerializationInfo info, 
			int orderNumber)
		{
			// Reads the three keys SaveBaseObjectsToStream wrote, using the same order number; a
			// missing key makes SerializationInfo throw.
			int colorArgb = info.GetInt32(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
				GraphConsts.Color, orderNumber));


            penColor = Color.FromArgb(colorArgb);
				
			penWidth = info.GetInt32(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
				GraphConsts.PenW, orderNumber));
			stamp = (Guid)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Id, orderNumber), typeof(Guid));
		}

		/// <summary>
		/// Save the object's data to SerializationInfo
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		/// <param name="orderNumber">Order number in serialization</param>
		protected abstract void SaveToStream(SerializationInfo info, 
			int orderNumber);

		/// <summary>
		/// Restore the object from SerializationInfo
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		/// <param name="orderNumber">Order number in deserialization</param>
		protected abstract void LoadFromStream(SerializationInfo info, 
			int orderNumber);

		#endregion

		#region ISerializable Members

		/// <summary>
		/// Implementing ISerializable interface to custom serializing
		/// the graph objects
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public abstract void GetObjectData(SerializationInfo info, 
			StreamingContext context);

		#endregion
	}
}
