/*
 * Normalizes an integer font style code: GetFontStyle returns the value unchanged when it is one
 * of the four constants 0 to 3, and Fonts_PLAIN otherwise, so 5 becomes 0.
 */
using System.Drawing;

namespace Beldevo.DocGenWrapper
{
    public class FontStyle
    {
        public const int Fonts_PLAIN = 0;//Normal
        public const int Fonts_BOLD = 1;//粗体
        public const int Fonts_ITALIC = 2;//斜体
        public const int Fonts_BOLDITALIC = 3;//粗斜体

        public static int GetFontStyle(int nStyle)
        {
            int CurFontStyle = nStyle;
            if ((nStyle != Fonts_PLAIN) && (nStyle != Fonts_BOLD) && (nStyle != Fonts_ITALIC) && (nStyle != Fonts_BOLDITALIC))
                CurFontStyle = Fonts_PLAIN;
            return (CurFontStyle);
        }
    }
}
