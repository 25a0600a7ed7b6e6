/*
 * Declares a single parameterless native entry point from TT2PS.dll.
 */
using System.Runtime.InteropServices;

namespace Beldevo.Win32Wrapper
{
    public class Win32TrueTypeInI
    {
        [DllImport("TT2PS.dll")]
        public static extern void AutoExec();
    }
}
