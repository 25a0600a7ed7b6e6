/*
 * Exposes the Kernel32 GetTickCount call, which returns the milliseconds since system start as a
 * uint.
 */
using System.Runtime.InteropServices;

namespace Beldevo.Win32Wrapper
{
    public class Win32Performance
    {
        [DllImport("Kernel32.dll", EntryPoint="GetTickCount")]
        public static extern uint GetTickCount();
    }
}
