/*
 * An ellipse shape that reuses the rectangle shape's stored rectangle and behaviour, changing only
 * how it is painted and how it is restored. The serialization constructor loads the order-0 keys
 * into a throwaway instance of the saved type, copies its rectangle through SetRectangle, and then
 * restores colour, width and stamp with InitSerialized.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Reflection;
using System.Globalization;

namespace DrawControl
{
	/// <summary>
	/// Represents the Ellipse element on the Canvas
	/// </summary>
	[Serializable]
	public class GraphEllipse : GraphRectangle
	{
		/// <summary>
		/// Construct object
		/// </summary>
		public GraphEllipse() : base()
		{
			// A new ellipse starts as a 1×1 box at the origin.
			rectangle = new Rectangle(0, 0, 1, 1);

			Initialize();
		}
		
		/// <summary>
		/// Only inner use: Construct object while loading from file
		/// </summary>
		/// <param name="x">X</param>
		/// <param name="y">Y</param>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		internal GraphEllipse(int x, int y, int width, int height)
		{
			rectangle = new Rectangle(x, y, width, height);
			Initialize();
		}

		/// <summary>
		/// Construct graph ellipse object from serialized info
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		/// <param name="context">StreamingContext object</param>
		protected GraphEllipse(SerializationInfo info, 
			StreamingContext context)
		{
			// Get back type
			string graphTypeName = info.GetString(
                string.Format(CultureInfo.InvariantCulture,
                    "{0}" + GraphConsts.CMD_CMDDELIM + "{1}", 
                    GraphConsts.Type, 0));
			// The saved type name must resolve in this assembly to a class with a public
			// parameterless constructor; the order-0 values are loaded into that temporary
			// instance.
			object graphObj = Assembly.GetExecutingAssembly().CreateInstance(
				graphTypeName);
			((GraphEllipse)graphObj).LoadFromStream(info, 0);

			SetRectangle(
				((GraphEllipse)graphObj).rectangle.X,
				((GraphEllipse)graphObj).rectangle.Y,
				((GraphEllipse)graphObj).rectangle.Width,
				((GraphEllipse)graphObj).rectangle.Height);
			InitSerialized(info);
		}
		
		internal override void Draw(Canvas canvas, Graphics g)
		{
			// The ellipse is inscribed in the rectangle GetResidentialRectangle returns and stroked
			// in the shape's own colour and width.
			Pen pen = new Pen(penColor, penWidth);
			g.DrawEllipse(pen, GetResidentialRectangle(rectangle));
			pen.Dispose();
		}
	}
}
