/*
 * Defines the allowed booklet side codes and binding codes, and maps any integer onto them. Each
 * Get method returns its argument when it equals one of its class's constants. Any other value
 * falls back to the first constant, BothSide or Left.
 */
using iTextSharp.text.pdf;
using iTextSharp.text;
namespace Beldevo.DocGenWrapper
{
    public class BookletType
    {
        public const int BothSide = 0;
        public const int FrontSide = 1;
        public const int BackSide = 2;

        public static int GetBookletType(int nType)
        {
            int ret = nType;
            if (nType != BothSide && nType != FrontSide && nType != BackSide)
            {
                ret = BothSide;
            }
            return ret;
        }
    }

    public class BookletBinding
    {
        public const int Left = 0;
        public const int Right = 1;
        public const int Left_Tall = 2;
        public const int Right_Tall = 3;

        /// <summary>
        /// For example, GetBookletBinding(3) returns 3, while GetBookletBinding(5) or
        /// GetBookletBinding(-1) returns Left (0).
        /// </summary>
        public static int GetBookletBinding(int nType)
        {
            int ret = nType;
            if (nType != Left && nType != Right && nType != Left_Tall && nType != Right_Tall)
            {
                ret = Left;
            }
            return ret;
        }
    }
}
