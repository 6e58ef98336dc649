/*
 * Holds the app font path and size constants. Its factory builds a system-font CCLabel, centred
 * unless another alignment is passed.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public static class LabelCreator
	{
		public const string FONT_NAME = "fonts/Montserrat-SemiBold.ttf";

		/// <summary>
		/// Sizes run from 45 for headers down to 15 for small text.
		/// </summary>
		public const float FONT_HEADER = 45f, FONT_SUBHEADER = 30f, FONT_TEXT = 20f, FONT_CONTROL = 17, FONT_SMALL = 15;

		public static CCLabel CreateLabel(string text, string font = FONT_NAME, float fontSize = FONT_TEXT, CCTextAlignment horizontalAlignment = CCTextAlignment.Center)
		{
			CCLabel tmp = new CCLabel(text, font, fontSize, CCLabelFormat.SystemFont);
			tmp.HorizontalAlignment = horizontalAlignment;
			return tmp;
		}
	}
}
