/*
 * Maps a file path to one of the integer image format codes declared below. It looks only at the
 * text after the last dot, lowercases it, and compares it with a fixed list of extensions; the
 * file itself is never opened. Two spellings each lead to TIFF, to JPEG and to the JPEG XR code.
 */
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
        public const int TGA = 6;
        public const int EPS = 7;
        public const int START_TYPE_EMF_IMAGE = 8;
        public const int START_TYPE_WMF_IMAGE = 9;
        public const int START_TYPE_JPEGXR_IMAGE = 10;

        /// <summary>
        /// Returns UNKNOWN when the path has no dot or its extension is not in the list. Example:
        /// "Scan.TIFF" gives ".TIFF", lowered to ".tiff", which yields TIFF (3). "a.b/readme" gives
        /// ".b/readme" and so UNKNOWN, because the last dot can lie in a folder name.
        /// </summary>
        public static int GetImageType(string strPath)
        {
            int nRet = ImageType.UNKNOWN;
            int nIndex = strPath.LastIndexOf('.');
            if (-1 != nIndex)
            {
                // The substring keeps the dot, so every comparison below includes it.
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
                else if (0 == strTemp.CompareTo(".tga"))
                {
                    nRet = ImageType.TGA;
                }
                else if (0 == strTemp.CompareTo(".eps"))
                {
                    nRet = ImageType.EPS;
                }
                else if (0 == strTemp.CompareTo(".emf"))
                {
                    nRet = ImageType.START_TYPE_EMF_IMAGE;
                }
                else if (0 == strTemp.CompareTo(".wmf"))
                {
                    nRet = ImageType.START_TYPE_WMF_IMAGE;
                }
                else if (0 == strTemp.CompareTo(".jxr") || 0 == strTemp.CompareTo(".wdp"))
                {
                    nRet = ImageType.START_TYPE_JPEGXR_IMAGE;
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
