/*
 * Declares two native ImageConvert.dll routines that each take one byte array, marshalled in and
 * out, so colour data is converted in place.
 */
using System.Runtime.InteropServices;

namespace Beldevo.Win32Wrapper
{
    public class ColorConvertWrapper
    {
        [DllImport("ImageConvert.dll", EntryPoint="ConvertCmyk2Rgb")]
        public static extern void ConvertCmyk2Rgb([In, Out] byte[] array);

        [DllImport("ImageConvert.dll", EntryPoint="ConverRgb2Cmyk")]
        public static extern void ConverRgb2Cmyk([In, Out] byte[] array);
    }
}
