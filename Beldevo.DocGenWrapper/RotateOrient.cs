/*
 * Rotation codes 0, 1, 2 and 4; GetRotateOrient turns any other code, such as 3, into NONE.
 */
namespace Beldevo.DocGenWrapper
{
	public class RotateOrient
	{
		public const int NONE						= 0;
		public const int ANTICLOCKWISE90			= 1;
		public const int ANTICLOCKWISE180			= 2;
		public const int ANTICLOCKWISE270			= 4;

		public static int GetRotateOrient( int nType )
		{
			int nRet = nType;
			if ( nType != NONE && nType != ANTICLOCKWISE90 && nType != ANTICLOCKWISE180 && nType != ANTICLOCKWISE270 )
			{
				nRet = NONE;
			}
			return nRet;
		}		
	}
}
