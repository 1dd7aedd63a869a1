using System;
using System.Runtime.InteropServices;

namespace Service
{
    /// <summary>
    /// Вызовы Windows API
    /// </summary>
    public static class Win32
    {
        [DllImport("user32.dll")]
        private static extern bool LockWindowUpdate(IntPtr hWndLock);

        /// <summary>
        /// Stops redrawing of the window until called with IntPtr.Zero; elsewhere than Windows it
        /// does nothing.
        /// </summary>
        public static void WinLockWindowUpdate(IntPtr handle)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                LockWindowUpdate(handle);
        }
    }
}
