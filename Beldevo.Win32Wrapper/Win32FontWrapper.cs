/*
 * Declares native Win32Font.dll calls built around a font handle: CreateWin32Font returns an
 * IntPtr that the metrics and string-width calls take and DeleteWin32Font releases. The two
 * structs are filled through ref parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Beldevo.Win32Wrapper
{
    public struct AWTTEXTMETRICW
    {
        public int m_ascent;
        public int ascentID;
        public int descentID;
        public int leadingID;
        public int heightID;
        public int maxAscentID;
        public int maxDescentID;
        public int maxHeightID;
        public int maxAdvanceID;
        public int m_overhang;
    }

    /// <summary>
    /// Two ints in the layout GetStringWidth fills through its ref parameter.
    /// </summary>
    public struct SIZE
    {
        public int cx;
        public int cy;
    }

    public class Win32FontWrapper
    {
        [DllImport("Win32Font.dll", EntryPoint="CreateWin32Font")]
        public static extern IntPtr CreateWin32Font(string strName, int style, int height);

        [DllImport("Win32Font.dll", EntryPoint="DeleteWin32Font")]
        public static extern int DeleteWin32Font(IntPtr hFont);

        /// <summary>
        /// The int array is marshalled both ways with its length passed separately in size, so size
        /// must not exceed the array's length.
        /// </summary>
        [DllImport("Win32Font.dll", EntryPoint="GetWin32FontMetrics")]
        public static extern int GetWin32FontMetrics(IntPtr hFont, ref AWTTEXTMETRICW awtTxtMetrics, [In, Out] int[] widthsID, int size);

        [DllImport("Win32Font.dll", EntryPoint="TestIntegerArray")]
        public static extern void TestIntegerArray([In, Out] int[] array, int size);

        [DllImport("Win32Font.dll", EntryPoint="GetStringWidth")]
        public static extern int GetStringWidth(string strContent, IntPtr hFont, ref SIZE size);
    }
}
