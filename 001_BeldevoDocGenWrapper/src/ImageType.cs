using System;

namespace Beldevo.DocGenWrapper
{
    public class ImageType
    {
        public const int UNKNOWN = 0;
        public const int BMP = 1;
        public const int JPEG = 2;
        public const int TIFF = 3;
        public const int PNG = 4;
        public const int GIF = 5;

        public static int GetImageType(string strPath)
        {
            int nRet = ImageType.UNKNOWN;
            int nIndex = strPath.LastIndexOf('.');
            if (-1 != nIndex)
            {
                string strTemp = strPath.Substring(nIndex);
                strTemp = strTemp.ToLower();
                if (0 == strTemp.CompareTo(".tif"))
                {
                    nRet = ImageType.TIFF;
                }
                else if (0 == strTemp.CompareTo(".tiff"))
                {
                    nRet = ImageType.TIFF;
                }
                else if (0 == strTemp.CompareTo(".jpg"))
                {
                    nRet = ImageType.JPEG;
                }
                else if (0 == strTemp.CompareTo(".jpeg"))
                {
                    nRet = ImageType.JPEG;
                }
                else if (0 == strTemp.CompareTo(".bmp"))
                {
                    nRet = ImageType.BMP;
                }
                else if (0 == strTemp.CompareTo(".gif"))
                {
                    nRet = ImageType.GIF;
                }
                else if (0 == strTemp.CompareTo(".png"))
                {
                    nRet = ImageType.PNG;
                }
                else
                {
                    nRet = ImageType.UNKNOWN;
                }
            }
            return nRet;
        }
    }
}
