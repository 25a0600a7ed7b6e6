/*
 * Integer codes for page direction (none, portrait and landscape), held as static fields.
 */
namespace Beldevo.DocGenWrapper
{
	public class Direction
	{
		public static int NONE = 0;
		public static int PORTAIT = 1;
		public static int LANDSCAPE = 2;
		public Direction ()
		{
		}
	}
}
