/*
 * Wraps ImageConvert.dll calls that convert images to JPEG, compress TIFF files and report image
 * width, height and resolution through ref parameters. It adds two managed helpers that write a
 * JPEG to a temporary file and return its path. Both helpers return null on failure and delete any
 * temporary file they created, while the caller must delete a returned file.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Beldevo.Win32Wrapper
{
    public class Win32ImageConvertWrapper
    {
        [DllImport("ImageConvert.dll", EntryPoint="ConvertImage2Jpg")]
        public static extern bool ConvertImage2Jpg(string strConvertName, string strJpgName, int nJpgQuality);

        [DllImport("ImageConvert.dll", EntryPoint="GetJpgResolution")]
        public static extern void GetJpgResolution(string strConvertName, ref float fResX, ref float fResY);

        /// <summary>
        /// nCompressLen is passed by reference so the native call can write a length back.
        /// </summary>
        [DllImport("ImageConvert.dll", EntryPoint="CompressTIFF4PDF")]
        public static extern void CompressTIFF4PDF(string strSrcFile, string strDstFile, ref int nCompressLen);

        [DllImport("ImageConvert.dll", EntryPoint="IsBigSizeTIFF")]
        public static extern int IsBigSizeTIFF(string strSrcFile);

        [DllImport("ImageConvert.dll", EntryPoint="IsSupportedTIFFImage")]
        public static extern int IsSupportedTIFFImage(string strSrcFile);

        [DllImport("ImageConvert.dll", EntryPoint="IsCIELABTIFFImage")]
        public static extern int IsCIELABTIFFImage(string strSrcFile);

        [DllImport("ImageConvert.dll", EntryPoint="Check1BitTIFF")]
        public static extern int Check1BitTIFF(string strSrcFile, ref int nImageWidth, ref int nImageHeight, ref float fResX, ref float fResY);

        [DllImport("ImageConvert.dll", EntryPoint="GetTiffInfo")]
        public static extern int GetTiffInfo(string strSrcFile, ref int nImageWidth, ref int nImageHeight, ref float fResX, ref float fResY);

        [DllImport("ImageConvert.dll", EntryPoint="GetJpegInfo")]
        public static extern int GetJpegInfo(string strSrcFile, ref int nImageWidth, ref int nImageHeight, ref float fResX, ref float fResY);

        // converts the image to a temporary JPEG; returns its path, or null
        public static string ConvertImage2Jpg(string strConvertName, int nJpgQuality)
        {
            // GetTempFileName creates an empty file on disk, so without the delete below a failed
            // conversion would leave it behind.
            string strJpgName = Path.GetTempFileName();
            if (ConvertImage2Jpg(strConvertName, strJpgName, nJpgQuality))
            {
                return strJpgName;
            }
            File.Delete(strJpgName);
            return null;
        }

        // converts a WMF to a temporary JPEG through GDI+; returns its path, or null
        public static string ConvertWmf2JpgByGdiPlus(string strWmfName)
        {
            // Starts as null so the catch can tell whether the temporary file was created before
            // the exception.
            string strJpgName = null;
            try
            {
                using (Image image = Image.FromFile(strWmfName))
                using (Bitmap bitmap = new Bitmap(image.Width, image.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        // A new bitmap starts transparent, and JPEG keeps no alpha, so clearing to
                        // white fixes the colour of any area the metafile does not draw.
                        graphics.Clear(Color.White);
                        graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    }
                    strJpgName = Path.GetTempFileName();
                    bitmap.Save(strJpgName, ImageFormat.Jpeg);
                    // Returning inside the using blocks still disposes the bitmap and the source
                    // image before the caller gets the path.
                    return strJpgName;
                }
            }
            catch (System.Exception)
            {
                if (strJpgName != null)
                    File.Delete(strJpgName);
                return null;
            }
        }
    }
}
