/*
 * Holds the names that are combined with an order number to form serialization keys, together with
 * the delimiter strings used in building them.
 */
using System;

namespace DrawControl
{
	/// <summary>
	/// Constants used to prepare info for serializing objects
	/// </summary>
    public class GraphConsts
    {
		public const string Count = "Count";
		public const string Type = "Type";
		public const string Start = "Start";
		public const string End = "End";
		public const string Rect = "Rect";
		public const string X = "X";
		public const string Y = "Y";
		public const string Width = "Width";
		public const string Height = "Height";
		public const string Arr = "Array";
		public const string Color = "Color";
		public const string PenW = "PenWidth";
		public const string Id = "Id";
		public const string Text = "Text";
		public const string GraphArray = "GArray";
		public const string FontFamily = "FontFamily";
		public const string FontSize = "FontSize";
		public const string FontStyle = "FontStyle";
		public const string Bitmap = "Bitmap";

        /// <summary>
        /// Placed between a name and the order number, so Start with order 2 gives the key
        /// Start_|_2.
        /// </summary>
        public const string CMD_CMDDELIM = "_|_"; //command delimiter for string formatting
        public const string CMD_EMPTYVAL = ""; //Costant for empty values, f.i rectangle with no fillcolor
        public const char CMD_PARAMDELIM = '|'; //parameter delimiter for string formatting
        public const char CMD_CMDPARAMDELIM = '='; //command parameter delimiter string formatting

        // no creation of instances
		private GraphConsts() 
		{
		}
    }
}
