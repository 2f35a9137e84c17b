using System;
using System.IO;
using System.Reflection;

namespace MIRIVO.Cross.Logging
{
    /// <summary>
    /// Appends timestamped lines to BackgroundSys.log in the program's own folder. It never
    /// throws, since most calls come from catch blocks.
    /// </summary>
    public static class SysLoggingHelper
    {
        static readonly object _lock = new object();

        public static void Log(string message)
        {
            try
            {
                string logPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BackgroundSys.log");
                lock (_lock)
                {
                    File.AppendAllText(logPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
                }
            }
            catch
            {
            }
        }
    }
}
