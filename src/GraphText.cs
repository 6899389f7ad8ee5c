/*
 * A text shape: the inherited rectangle holds the text's position and measured size, the pen
 * colour is the text colour. New texts take the latest font family, size and style. The text is
 * edited on the canvas in a TextBox that GetTextBox hands out; FitToText takes the box's text
 * into the shape and fits the rectangle to it, and the font setters refit it. Saving writes the
 * type name under Type_|_0, then the text and font under their own keys, then the rectangle and
 * the base fields; the serialization constructor reads them back through a throwaway instance.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;

namespace DrawControl
{
	/// <summary>
	/// Represents the Text element on the Canvas
	/// </summary>
	[Serializable]
	public class GraphText : GraphRectangle
	{
		private string text;
		private string fontFamily;
		private float fontSize;
		private FontStyle fontStyle;
		// Editing box, made when first asked for; not serialized
		private TextBox textBox;

		// Font which will be used for all new created texts
		private static string latestFontFamily = FontFamily.GenericSansSerif.Name;
		private static float latestFontSize = 12;
		private static FontStyle latestFontStyle = FontStyle.Regular;

		/// <summary>
		/// Construct object
		/// </summary>
		public GraphText() : this(0, 0)
		{
		}

		/// <summary>
		/// Construct an empty text at a point
		/// </summary>
		internal GraphText(int x, int y)
		{
			text = string.Empty;
			fontFamily = latestFontFamily;
			fontSize = latestFontSize;
			fontStyle = latestFontStyle;
			rectangle.Location = new Point(x, y);
			Fit();
			Initialize();
		}

		/// <summary>
		/// Construct graph text object from serialized info
		/// </summary>
		/// <param name="info">SerializationInfo object</param>
		/// <param name="context">StreamingContext object</param>
		protected GraphText(SerializationInfo info, StreamingContext context)
		{
			// Get back type
			string graphTypeName = info.GetString(
				string.Format(CultureInfo.InvariantCulture,
					"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
					GraphConsts.Type, 0));
			object graphObj = Assembly.GetExecutingAssembly().CreateInstance(
				graphTypeName);
			GraphText loaded = (GraphText)graphObj;
			loaded.LoadFromStream(info, 0);

			text = loaded.text;
			fontFamily = loaded.fontFamily;
			fontSize = loaded.fontSize;
			fontStyle = loaded.fontStyle;
			rectangle = loaded.rectangle;
			InitSerialized(info);
		}

		#region Specific Read/Write Methods

		internal TextBox GetTextBox()
		{
			if (textBox == null)
				textBox = new TextBox();
			return textBox;
		}

		internal string GetText()
		{
			return text;
		}

		internal void SetText(string newValue)
		{
			text = newValue;
			Fit();
		}

		/// <summary>
		/// Name of the font family
		/// </summary>
		internal string GetFontFamily()
		{
			return fontFamily;
		}

		internal void SetFontFamily(FontFamily newValue)
		{
			fontFamily = newValue.Name;
			Fit();
		}

		internal float GetFontSize()
		{
			return fontSize;
		}

		internal void SetFontSize(float newValue)
		{
			fontSize = newValue;
			Fit();
		}

		internal FontStyle GetFontStyle()
		{
			return fontStyle;
		}

		internal void SetFontStyle(FontStyle newValue)
		{
			fontStyle = newValue;
			Fit();
		}

		internal static void SetLatestFontFamily(FontFamily newValue)
		{
			latestFontFamily = newValue.Name;
		}

		internal static void SetLatestFontSize(float newValue)
		{
			latestFontSize = newValue;
		}

		internal static void SetLatestFontStyle(FontStyle newValue)
		{
			latestFontStyle = newValue;
		}

		#endregion

		/// <summary>
		/// Font the text is painted and measured in
		/// </summary>
		internal Font GetFont()
		{
			return new Font(fontFamily, fontSize, fontStyle);
		}

		/// <summary>
		/// Take the text box's text into the shape and fit the rectangle to it
		/// </summary>
		internal void FitToText(Canvas canvas)
		{
			SetText(GetTextBox().Text);
			canvas.Invalidate();
		}

		/// <summary>
		/// Sets the rectangle's size to the measured size of the text in its font; an empty text
		/// keeps the height of one line.
		/// </summary>
		private void Fit()
		{
			Font font = GetFont();
			Size size = TextRenderer.MeasureText(text.Length > 0 ? text : " ", font);
			font.Dispose();
			rectangle.Size = size;
		}

		internal override void Draw(Canvas canvas, Graphics g)
		{
			Font font = GetFont();
			TextRenderer.DrawText(g, text, font, GetResidentialRectangle(rectangle), penColor);
			font.Dispose();
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(
				string.Format("{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
					GraphConsts.Type, 0),
				GetType().FullName);
			SaveToStream(info, 0);
		}

		protected override void SaveToStream(SerializationInfo info, int orderNumber)
		{
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Text, orderNumber), text);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.FontFamily, orderNumber), fontFamily);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.FontSize, orderNumber), fontSize);
			info.AddValue(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.FontStyle, orderNumber), fontStyle);
			base.SaveToStream(info, orderNumber);
		}

		protected override void LoadFromStream(SerializationInfo info, int orderNumber)
		{
			text = info.GetString(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.Text, orderNumber));
			fontFamily = info.GetString(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.FontFamily, orderNumber));
			fontSize = info.GetSingle(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.FontSize, orderNumber));
			fontStyle = (FontStyle)info.GetValue(string.Format(CultureInfo.InvariantCulture,
				"{0}" + GraphConsts.CMD_CMDDELIM + "{1}",
				GraphConsts.FontStyle, orderNumber), typeof(FontStyle));
			base.LoadFromStream(info, orderNumber);
		}
	}
}
