/*
 * Places a marker image in a rectangle. A new marker takes whatever image the shared static field
 * holds at the moment it is created, and SetImage changes one marker alone. Saving writes the
 * image under its own key and then lets GraphRectangle write the bounds. The deserializing
 * constructor reads both into a fresh instance of the stored type and copies its rectangle and
 * image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Reflection;
using System.Globalization;


namespace DrawControl
{
	[Serializable()]
	public class GraphPointer : GraphRectangle
	{
		private Image image;
		/// <summary>
		/// Shared by all instances. Constructors copy the reference, so SetGlobalImage affects only
		/// markers created afterwards.
		/// </summary>
		private static Image globalImage;

		#region public methods

		public GraphPointer()
		{
			image = globalImage;
			// Default marker size is 32x32 at the origin.
			rectangle = new Rectangle(0, 0, 32, 32);
			Initialize();
		}

		internal GraphPointer(int x, int y, int width, int height)
		{
			image = globalImage;
			// Shifts the given point up and left by 16, which centres a 32-pixel marker on it;
			// coordinates of 16 or less clamp to 1. Example: (100, 10) gives a top-left corner of
			// (84, 1).
			int xr = x > 16 ? x - 16 : 1;
			int yr = y > 16 ? y - 16 : 1;
			rectangle =  new Rectangle(xr, yr, width, height);
			Initialize();
		}

		#endregion public methods

		#region protected methods

		// The special constructor is used to deserialize values.
		protected GraphPointer(SerializationInfo info, StreamingContext context)
		{
			//get the name of class instance stored in first level
			string getType = info.GetString(
				String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("o\u243c惞©ˋ氀᛹繫愎观\uf270\uda29₟\u05ce"), 0));
			//use this class name to create a new instance of the same class
			object temp = Assembly.GetExecutingAssembly().CreateInstance(getType);
			//call LoadFromStream method of the new object
			((GraphPointer)temp).LoadFromStream(info, 0);

			//then, initialize local members of this object with these of the stored data
			SetRectangle(((GraphPointer)temp).rectangle.X, ((GraphPointer)temp).rectangle.Y, ((GraphPointer)temp).rectangle.Width,
				((GraphPointer)temp).rectangle.Height);
			this.SetImage(((GraphPointer)temp).GetImage());
			//call this method so as to derived class (this) can initialize derived-derived class members
			InitSerialized(info);
		}

		#endregion protected methods

		#region internal methods

		internal Image GetImage()
		{
			return this.image;
		}

		internal void SetImage(Image image)
		{
			this.image = image;
		}

		static internal void SetGlobalImage(Image image)
		{
			// Does not touch existing markers; each keeps the image it already holds.
			globalImage = image;
		}

		internal override void Draw(Canvas canvas, Graphics graphics)
		{
			// Draws the marker's own image, not the shared one, into the normalized bounds.
			graphics.DrawImage(this.image, GraphRectangle.GetResidentialRectangle(rectangle));
		}

		#endregion internal methods

		#region Serialize
		//Puts the needed data into the provided SerializationInfo
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			//first of all, put in output stream the name of full class
			info.AddValue(String.Format(GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("o\u243c惞©ˋ氀᛹繫愎观\uf270\uda29₟\u05ce"), 0), GetType().FullName);
			//then, put in output stream all other data stored in this class
			SaveToStream(info, 0);
		}

		protected override void SaveToStream(SerializationInfo info, int orderNumber)
		{
			info.AddValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("q䳮捾愥䴪怨城牋佯牻"), orderNumber), this.GetImage());
			base.SaveToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			// The stored value is read as a Bitmap before being kept as an Image, so only Bitmap
			// images survive a save and load.
			this.SetImage((Bitmap)info.GetValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("q䳮捾愥䴪怨城牋佯牻"), orderNumber), typeof(Bitmap)));
			base.LoadFromStream(info, orderNumber);
		}
		#endregion Serialize
	}
}
