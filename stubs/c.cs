/*
 * Stand-in, not the original: the library hides some of Canvas's strings behind c.ba(id).
 * This stand-in decodes nothing; it returns the id's invariant text, so each id is one fixed name
 * (the clipboard format, the console prefixes, the font-style names ParseFontStyle compares).
 */
using System.Globalization;

namespace DrawControl
{
	internal class c
	{
		internal static string ba(int id)
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
	}
}
