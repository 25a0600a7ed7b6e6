/*
 * Defines integer alignment codes. The four base positions are bit flags that combine: TOP|LEFT =
 * 5, BOTTOM|RIGHT = 10, TOP|BOTTOM = 3, LEFT|RIGHT = 12 and all four = 15, while FIT_AUTO stands
 * apart at 16. GetAlign passes through only these listed codes.
 */
namespace Beldevo.DocGenWrapper
{
	public class Align    
	{
		
		public const int CENTER = 0;
		public const int TOP = 1;
		public const int BOTTOM = 2;
		public const int LEFT = 4;
		public const int RIGHT = 8;
		
		public const int TOP_LEFT = 5;
		public const int TOP_RIGHT = 9;
		public const int BOTTOM_LEFT = 6;
		public const int BOTTOM_RIGHT = 10;
		
		public const int FIT_HORIZONTAL = 12;
		public const int FIT_VERTICAL = 3;
		public const int FIT = 15;
		public const int FIT_AUTO = 16;
        public static int GetAlign(int nType)
        {
            int nRes = nType;
            // Any combination that is not listed falls back to CENTER. For example, 7
            // (TOP|BOTTOM|LEFT) returns 0.
            if (nType != CENTER &&
                nType != TOP &&
                nType != BOTTOM &&
                nType != LEFT &&
                nType != RIGHT &&
                nType != TOP_LEFT &&
                nType != TOP_RIGHT &&
                nType != BOTTOM_LEFT &&
                nType != BOTTOM_RIGHT &&
                nType != FIT_HORIZONTAL &&
                nType != FIT_VERTICAL &&
                nType != FIT &&
                nType != FIT_AUTO)
            {
                nRes = CENTER;
            }
            return nRes;
        }
	}
}
