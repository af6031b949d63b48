/*
 * Declares the user32 SetForegroundWindow import; the Bool marshalling turns the native nonzero
 * result into true.
 */
using System;
using System.Runtime.InteropServices;

namespace E_START_CENTER
{
    /// <summary>
    /// Windows API
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
