/*
 * Integer rotation modes for a file, with GetNormalizeRotate keeping any value from 0 to 5 and
 * turning every other value into NONE.
 */
namespace Beldevo.DocGenWrapper
{
    //文件是否旋转
    public class NormalizeRotate
    {
        public const int NONE = 0;          //不旋转
        public const int ANTICLOCKWISE90 = 1;    //逆时针90度
        public const int ANTICLOCKWISE180 = 2;    //逆时针180度
        public const int ANTICLOCKWISE270 = 3;    //顺时针90度
        public const int AUTOPORTAIT = 4;      //智能纵向
        public const int AUTOLANDSCAPE = 5;      //智能横向

        /// <summary>
        /// Example: 3 comes back as 3, while 6 or -1 becomes 0.
        /// </summary>
        public static int GetNormalizeRotate(int nType)
        {
            switch (nType)
            {
                case NormalizeRotate.NONE:
                case NormalizeRotate.ANTICLOCKWISE90:
                case NormalizeRotate.ANTICLOCKWISE180:
                case NormalizeRotate.ANTICLOCKWISE270:
                case NormalizeRotate.AUTOPORTAIT:
                case NormalizeRotate.AUTOLANDSCAPE:
                    return nType;
                default:
                    return NormalizeRotate.NONE;
            }
        }
    }
}
