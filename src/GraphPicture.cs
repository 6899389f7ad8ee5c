/*
 * Draws a stored image stretched into the inherited rectangle, normalized first so that a negative
 * width or height still draws. Saving writes the image under its own key and then lets
 * GraphRectangle write the bounds and base data. The deserializing constructor reads everything
 * into a fresh instance of the stored type and copies that instance's rectangle and image.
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
	public class GraphPicture : GraphRectangle
	{
		/// <summary>
		/// Set only by the constructors and by deserialization; this class has no setter for it.
		/// </summary>
		private Image bitmap;

		#region public methods

		public GraphPicture()
		{
			bitmap = null;
			// Starts as a 1x1 rectangle at the origin.
			rectangle = new Rectangle(0, 0, 1, 1);
			Initialize();
		}

		internal GraphPicture(Image image, int x, int y, int width, int height)
		{
			bitmap = image;
			rectangle =  new Rectangle(x, y, width, height);
			Initialize();
		}

		#endregion public methods

		#region protected methods

		// The special constructor is used to deserialize values.
		protected GraphPicture(SerializationInfo info, StreamingContext context)
		{
			//get the name of class instance stored in first level
			string getType = info.GetString(
				String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("o\u243c惞©ˋ氀᛹繫愎观\uf270\uda29₟\u05ce"), 0));
			//use this class name to create a new instance of the same class
			object temp = Assembly.GetExecutingAssembly().CreateInstance(getType);
			//call LoadFromStream method of the new object
			((GraphPicture)temp).LoadFromStream(info, 0);

			//then, initialize local members of this object with these of the stored data
			SetRectangle(((GraphPicture)temp).rectangle.X, ((GraphPicture)temp).rectangle.Y, ((GraphPicture)temp).rectangle.Width,
				((GraphPicture)temp).rectangle.Height);
			// Copies the loaded image reference; the bounds were already copied through
			// SetRectangle.
			this.bitmap = ((GraphPicture)temp).bitmap;
			//call this method so as to derived class (this) can initialize derived-derived class members
			InitSerialized(info);
		}

		#endregion protected methods

		#region internal methods

		internal override void Draw(Canvas canvas, Graphics graphics)
		{
			// Normalizing the bounds lets a picture resized past its opposite edge draw in the
			// positive-size area.
			graphics.DrawImage(bitmap, GraphRectangle.GetResidentialRectangle(rectangle));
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
			// The image key uses the same order number as the base data, and LoadFromStream must
			// build an identical key.
			info.AddValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("q䳮捾愥䴪怨城牋佯牻"), orderNumber), this.bitmap);
			base.SaveToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			// The value is read back as a Bitmap, so only Bitmap images survive a save and load.
			this.bitmap = (Bitmap)info.GetValue(String.Format(CultureInfo.InvariantCulture, GeneralHelpers.DecodeFormat("|kíể鑦剶}ẖ㛏與瑪＿爝২ō͑忰ẫ橮倽ॊ嵢"), GeneralHelpers.DecodeString("q䳮捾愥䴪怨城牋佯牻"), orderNumber), typeof(Bitmap));
			base.LoadFromStream(info, orderNumber);
		}
		#endregion Serialize
	}
}
