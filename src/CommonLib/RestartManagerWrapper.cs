using System;
using System.Runtime.InteropServices;

namespace MIRIVO.Bg.CommonLib
{
    /// <summary>
    /// Registers the process with the Windows Restart Manager, so that it is restarted after a
    /// crash, hang or update.
    /// </summary>
    public static class RestartManagerWrapper
    {
        /// <summary>
        /// The Restart Manager exists from Windows Vista on.
        /// </summary>
        public static bool IsRestartManagerSupported
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
            }
        }

        /// <summary>
        /// Returns the HRESULT of kernel32's RegisterApplicationRestart; a null command line
        /// restarts the process without arguments.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterApplicationRestart(string pwzCommandline, int dwFlags);
    }
}
