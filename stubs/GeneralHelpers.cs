/*
 * Stand-in, not the original: the library hides some serialization keys behind these calls.
 * This stand-in decodes nothing. DecodeString hands its text back unchanged, and DecodeFormat
 * ignores its text and returns a format that puts its two arguments side by side, so every key
 * stays the same between saving and loading.
 */
namespace DrawControl
{
	internal class GeneralHelpers
	{
		internal static string DecodeString(string text)
		{
			return text;
		}

		internal static string DecodeFormat(string text)
		{
			return "{0}{1}";
		}
	}
}
